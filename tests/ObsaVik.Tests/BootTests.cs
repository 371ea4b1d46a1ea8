/*
 * Boot-state tests against the shared UserDefaults, fed by a faked storage service.
 * StoredDefaults.Load registers a fake whose Get returns the chosen BootState and a localhost
 * address, then refreshes UserDefaults from it, so each call acts as a new stored state reaching
 * the app. The tests share the "UserDefaults" collection, so xUnit runs them one at a time.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ObsaVik.ViewModels;
using Xunit;

namespace ObsaVik.Tests
{
    static class StoredDefaults
    {
        /// <summary>Loads a stored boot state into the shared UserDefaults, as the app does at launch.</summary>
        public static Task Load(BootState state, int port = 5080)
        {
            IUserDefaultsStorageService storage;
            Fake<IUserDefaultsStorageService>.Create(out storage)
                .On("Get", a => Task.FromResult(new UserDefaultProperties { BootState = state, Scheme = "http", Host = "localhost", Port = port }))
                .On("Persist", a => Task.FromResult(true));
            Mvx.RegisterSingleton(storage);
            return UserDefaults.SharedUserDefaults.UpdateFromFactory();
        }
    }

    [Collection("UserDefaults")]
    public class BootTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own dispatcher with an
        /// empty request list.
        /// </summary>
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();

        [Theory]
        [InlineData(BootState.ShowWelcome, new[] { typeof(WelcomeRootViewModel) })]
        [InlineData(BootState.ShowLogin, new[] { typeof(WelcomeRootViewModel), typeof(LoginViewModel) })]
        [InlineData(BootState.ShowTestHexagon, new[] { typeof(SelectTestsHexagonViewModel) })]
        public async Task BootOpensTheScreensOfTheStoredState(BootState stored, Type[] screens)
        {
            // Boot starts while the state is Processing. Loading the stored state then opens its
            // screens, for example Welcome then Login for ShowLogin. The ShowSignUp load that
            // follows must open nothing more.
            await StoredDefaults.Load(BootState.Processing);
            Mvx.IocConstruct<BootViewModel>().Start();

            await StoredDefaults.Load(stored);
            await StoredDefaults.Load(BootState.ShowSignUp);

            Assert.Equal(screens, _dispatcher.Requests.Select(r => r.ViewModelType));
            // The first navigation clears the back stack.
            Assert.Equal("clearStack", _dispatcher.Requests[0].PresentationValues["navigationMode"]);
        }

        /// <summary>
        /// Allowed moves are the sign-up flow's next steps and going back from the hexagon to
        /// welcome. Jumping from sign-up to the hexagon, or moving to the same state, returns false
        /// and leaves the state unchanged.
        /// </summary>
        [Theory]
        [InlineData(BootState.ShowWelcome, BootState.ShowLogin, true)]
        [InlineData(BootState.ShowSignUp, BootState.ShowEnterVerficationCode, true)]
        [InlineData(BootState.ShowEnterVerficationCode, BootState.ShowCreateProfilePrompt, true)]
        [InlineData(BootState.ShowSignUp, BootState.ShowTestHexagon, false)]
        [InlineData(BootState.ShowLogin, BootState.ShowLogin, false)]
        [InlineData(BootState.ShowTestHexagon, BootState.ShowWelcome, true)]
        public async Task OnlyTheFlowsStepsChangeTheBootState(BootState from, BootState to, bool allowed)
        {
            await StoredDefaults.Load(from);

            Assert.Equal(allowed, UserDefaults.SharedUserDefaults.UpdateBootState(to));
            // FirstAsync().Wait() reads the current boot state synchronously.
            Assert.Equal(allowed ? to : from, UserDefaults.SharedUserDefaults.BootState().FirstAsync().Wait());
        }

        [Theory]
        [InlineData(BootState.ShowWelcome, true, typeof(WelcomeRootViewModel))]
        [InlineData(BootState.ShowSignUp, true, typeof(SignupViewModel))]
        [InlineData(BootState.ShowCreateProfilePrompt, false, typeof(CreateProfilePromptViewModel))]
        public async Task AppRegistersTheStartOfTheStoredState(BootState stored, bool welcomeStart, Type screen)
        {
            await StoredDefaults.Load(BootState.Processing);
            await StoredDefaults.Load(stored);
            // Clearing any earlier app start lets the assertion see only what Initialize
            // registers.
            Mvx.RegisterSingleton<IMvxAppStart>(null);

            new App().Initialize();

            // The ShowWelcome and ShowSignUp cases expect a welcome app start. The profile-prompt
            // case does not, yet AppStartNavigationModel still names its screen.
            Assert.Equal(welcomeStart, Mvx.Resolve<IMvxAppStart>() is MvxAppStart<WelcomeRootViewModel>);
            Assert.Equal(screen, App.AppStartNavigationModel);
        }
    }
}
