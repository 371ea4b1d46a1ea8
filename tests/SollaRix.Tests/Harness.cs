using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using Renledor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Page = Xamarin.Forms.Page;

// Forms, the main loop and Mvx's IoC are static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SollaRix.Tests
{
    /// <summary>
    /// Any service interface: calls are recorded and answered by the function set for the method, else by an
    /// empty value of the return type (completed tasks, one-value observables, empty lists, new objects).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();
        public readonly List<string> Calls = new List<string>();

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            Answers[method] = answer;
            return this;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(method.Name);
            Func<object[], object> answer;
            return Answers.TryGetValue(method.Name, out answer) ? answer(args) : Ui.Empty(method.ReturnType);
        }
    }

    /// <summary>The device: Forms started on this thread, the app's resources, and records of navigation and alerts.</summary>
    public static class Ui
    {
        public static readonly List<MvxViewModelRequest> Requests = new List<MvxViewModelRequest>();
        public static readonly List<MvxPresentationHint> Hints = new List<MvxPresentationHint>();
        public static readonly List<string> Alerts = new List<string>();
        static readonly Dictionary<Type, object> s_fakes = new Dictionary<Type, object>();

        class Activity : Android.Content.Context
        {
        }

        /// <summary>The platform's ILocalize (AlvoNia's Localize).</summary>
        class Localize : ObsaVik.ILocalize
        {
            public System.Globalization.CultureInfo GetCurrentCultureInfo() => System.Globalization.CultureInfo.CurrentCulture;
        }

        class Dispatcher : IMvxViewDispatcher
        {
            public bool ShowViewModel(MvxViewModelRequest request) { Requests.Add(request); return true; }

            public bool ChangePresentation(MvxPresentationHint hint) { Hints.Add(hint); return true; }
        }

        /// <summary>
        /// A fresh start: fakes for the services, the real TestCompositeService over them, the alerts recorded, an endpoint
        /// nothing listens on (so a post fails at once), and a test's worth of data: a scored set with one pre-test screen, a scheme.
        /// </summary>
        public static void Start()
        {
            Forms.Init(new Activity(), null);
            new MvxFormsApp { Resources = new AppResources() };
            Requests.Clear();
            Hints.Clear();
            Alerts.Clear();
            var used = s_fakes.Keys.ToList();
            s_fakes.Clear();
            used.ForEach(type => Service(type));
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new Dispatcher());
            foreach (var type in new[] { typeof(ObsaVik.App), typeof(AppResources) }.SelectMany(t => t.Assembly.GetTypes()))
                if (type.IsInterface && type.Name.EndsWith("Service") && !type.IsGenericType)
                    Service(type);
            Mvx.LazyConstructAndRegisterSingleton<ITestCompositeService, TestCompositeService>();
            DependencyService.Register<ObsaVik.ILocalize, Localize>();
            Service<ITaskCacheService>().On("Cache", a => ((Delegate)a[0]).DynamicInvoke());
            Service<IUserFeedbackService>().On("ShowAlert", a => { Alerts.Add(((UserFeedbackDetails)a[0]).Message); return null; });
            Service<IUserDefaultsStorageService>().On("Get", a => Task.FromResult(new UserDefaultProperties { Scheme = "http", Host = "localhost", Port = 1 }));
            UserDefaults.SharedUserDefaults.UpdateFromFactory().Wait();
            Service<IQuestionService>().On("QuestionSet", a => Observable.Return(new QuestionSet
            {
                Category = (QuestionSetCategory)a[0],
                Type = (QuestionSetType)a[1],
                Scores = new List<Score> { new Score { Percentile = 60 } },
                PreTestScreens = new List<PreTestScreen> { new PreTestScreen { Html = "<p>Find a quiet place.</p>" } }
            }));
            Service<ISchemeService>().On("Scheme", a => Task.FromResult(new Scheme { Id = (string)a[0], Name = "Graduate scheme", Company = "Acme", HowToApply = "EMAIL" }));
        }

        /// <summary>"name=value,…" as the request's parameters.</summary>
        public static Dictionary<string, string> Parameters(string text) =>
            text.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);

        public static Fake<T> Service<T>() where T : class => (Fake<T>)(object)Service(typeof(T));

        static object Service(Type type)
        {
            object fake;
            if (!s_fakes.TryGetValue(type, out fake))
            {
                fake = typeof(DispatchProxy).GetMethod("Create", Type.EmptyTypes).MakeGenericMethod(type, typeof(Fake<>).MakeGenericType(type)).Invoke(null, null);
                s_fakes[type] = fake;
                Mvx.RegisterSingleton(type, () => fake);
            }
            return fake;
        }

        public static object Empty(Type type)
        {
            if (type == typeof(void))
                return null;
            if (type == typeof(Task))
                return Task.CompletedTask;
            if (type == typeof(string))
                return string.Empty;
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                var args = type.GetGenericArguments();
                if (definition == typeof(Task<>))
                    return typeof(Task).GetMethod("FromResult").MakeGenericMethod(args).Invoke(null, new[] { Empty(args[0]) });
                if (definition == typeof(IObservable<>))
                    return typeof(Observable).GetMethods().First(m => m.Name == "Return" && m.GetParameters().Length == 1).MakeGenericMethod(args).Invoke(null, new[] { Empty(args[0]) });
                if (args.Length == 2 && type.IsInterface && type.Name.Contains("Dictionary"))
                    return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                if (args.Length == 1 && type.IsAssignableFrom(typeof(List<>).MakeGenericType(args)))
                    return Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
            }
            if (type.IsInterface)
                return Service(type);
            return type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(type);
        }

        /// <summary>
        /// Opens the page as the app's presenter does: the page first, then the view model loaded for the
        /// request (Init with the parameters, Start) set as its BindingContext; then it is laid out and appears.
        /// Every x:Name of its XAML must have been built (some pages swallow load errors).
        /// </summary>
        public static TPage Open<TPage>(Type viewModelType, object parameters = null) where TPage : Page, new()
        {
            return (TPage)Open(typeof(TPage), viewModelType, parameters?.GetType().GetProperties().ToDictionary(p => p.Name, p => Convert.ToString(p.GetValue(parameters), System.Globalization.CultureInfo.InvariantCulture)));
        }

        public static Page Open(Type pageType, Type viewModelType, IDictionary<string, string> parameters)
        {
            foreach (var type in viewModelType.GetConstructors().SelectMany(c => c.GetParameters()).Select(p => p.ParameterType))
                if (type.IsInterface && !Mvx.CanResolve(type))
                    Service(type);
            var page = (Page)Activator.CreateInstance(pageType);
            var request = new MvxViewModelRequest(viewModelType, new MvxBundle(parameters ?? new Dictionary<string, string>()), null, null);
            page.BindingContext = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            Show(page);
            Xunit.Assert.IsType(viewModelType, page.BindingContext);
            var named = pageType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.GetCustomAttribute<GeneratedCodeAttribute>() != null);
            Xunit.Assert.All(named, f => Xunit.Assert.NotNull(f.GetValue(page)));
            return page;
        }

        public static void Show(Page page)
        {
            // The platform backs the main page's elements (so Forms lays them out) and gives each its renderer.
            Application.Current.MainPage = new NavigationPage(page);
            page.Layout(new Rectangle(0, 0, 360, 640));
            page.SendAppearing();
            Pump();
        }

        /// <summary>Runs the main loop until it is idle.</summary>
        public static void Pump() => MainLooper.Pump(TimeSpan.FromMilliseconds(100));

        /// <summary>Runs the main loop until the condition holds (at most 5 s, as the app's own delays are short).</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            for (var i = 0; i < 50 && !condition(); i++)
                Pump();
        }

        /// <summary>A touch on a field: the platform gives it the focus.</summary>
        public static void Touch(Entry entry)
        {
            entry.SetValue((BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), true);
            Pump();
        }

        public static T Find<T>(Element root, Func<T, bool> match) where T : Element =>
            Descendants(root).OfType<T>().FirstOrDefault(match);

        static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        public static void Tap(Button button)
        {
            ((IButtonController)button).SendClicked();
            Pump();
        }

        /// <summary>Taps what the page shows for the command: the view its tap gesture is on, or its button.</summary>
        public static void Tap(Page page, System.Windows.Input.ICommand command)
        {
            var views = Descendants(page).OfType<View>().ToList();
            var tap = views.SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => Tuple.Create(v, g))).FirstOrDefault(t => t.Item2.Command == command);
            if (tap != null)
            {
                tap.Item2.SendTapped(tap.Item1);
                Pump();
                return;
            }
            // A button bound to it, or the view holding that button (an ImageButton wraps the command it is given).
            var wrapped = typeof(Views.ImageButton).GetField("_originalCommand", BindingFlags.NonPublic | BindingFlags.Instance);
            var owner = views.First(v => (v is Views.ImageButton ? wrapped.GetValue(v) : v.GetType().GetProperty("Command")?.GetValue(v)) == command);
            Tap(owner as Button ?? Descendants(owner).OfType<Button>().First());
        }
    }
}
