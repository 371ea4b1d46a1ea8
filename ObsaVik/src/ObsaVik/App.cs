/*
 * Sets up the MvvmCross application: it registers service types, chooses a start screen from a
 * stream of boot states, and builds an AutoMapper configuration. The constructor registers the
 * services, then subscribes to the boot state stream from UserDefaults. Each boot state updates
 * static properties and raises static events, so other code can learn whether an app start was
 * registered and which view model type to show first. Initialize later builds the mapper between
 * User, IUserProfile and UserDto and registers it in the Mvx container.
 */
using System;
using System.Reactive.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using AutoMapper;
using Renledor.Services;
using ObsaVik.ViewModels;
using System.Reflection;

namespace ObsaVik
{
    public class App : MvxApplication
    {
        /// <summary>
        /// Static, so it is shared by every App instance; it is set only through
        /// OnRegisteredAppStartChanged and becomes true when a boot state leads to
        /// RegisterAppStart.
        /// </summary>
        public static bool HasRegisteredAppStart { get; private set; }

        /// <summary>
        /// Holds the most recently reported view model type, which can differ from the registered
        /// start type; for example, ShowSignUp registers WelcomeRootViewModel but reports
        /// SignupViewModel here.
        /// </summary>
        public static Type AppStartNavigationModel { get; private set; }

        /// <summary>
        /// Raised with a null sender, because it belongs to the type and not to an instance.
        /// </summary>
        public static event EventHandler<bool> RegisteredAppStartChanged;

        public static event EventHandler<Type> AppStartNavigationModelChanged;

        /// <summary>
        /// The property is assigned before the event is raised, so handlers that read
        /// HasRegisteredAppStart see the new value.
        /// </summary>
        private static void OnRegisteredAppStartChanged(bool state)
        {
            HasRegisteredAppStart = state;

            if (RegisteredAppStartChanged != null)
            {
                RegisteredAppStartChanged(null, state);
            }
        }

        /// <summary>
        /// Follows the same order as OnRegisteredAppStartChanged: the property is stored first,
        /// then the event is raised with a null sender.
        /// </summary>
        private static void OnAppStartNavigationModelChanged(Type modelType)
        {
            AppStartNavigationModel = modelType;

            if (AppStartNavigationModelChanged != null)
            {
                AppStartNavigationModelChanged(null, modelType);
            }
        }

        public App()
        {
            // Only writes the embedded resource names to debug output and changes no state.
            var assembly = typeof(App).GetTypeInfo().Assembly;

            foreach (string res in assembly.GetManifestResourceNames())
            {
                System.Diagnostics.Debug.WriteLine("found resource: " + res);
            }

            // Scans this assembly for creatable types whose names end in "Service" and registers
            // each one under the interfaces it implements; an instance is built on first resolve
            // and then reused.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Captured by the subscription lambda and starting at Processing, so the first emitted
            // state is handled by the Processing branch.
            var previousBootState = BootState.Processing;

            UserDefaults.SharedUserDefaults.BootState()
                .Subscribe(state =>
                    {
                        // From Processing, four states register WelcomeRootViewModel as the app
                        // start and differ only in the view model type they report.
                        if (previousBootState == BootState.Processing)
                        {
                            if (state == BootState.ShowWelcome)
                            {
                                this.RegisterAppStart<WelcomeRootViewModel>();
                                OnRegisteredAppStartChanged(true);
                                OnAppStartNavigationModelChanged(typeof(WelcomeRootViewModel));
                            }
                            else if (state == BootState.ShowSignUp)
                            {
                                this.RegisterAppStart<WelcomeRootViewModel>();
                                OnRegisteredAppStartChanged(true);
                                OnAppStartNavigationModelChanged(typeof(SignupViewModel));
                            }
                            else if (state == BootState.ShowLogin)
                            {
                                this.RegisterAppStart<WelcomeRootViewModel>();
                                OnRegisteredAppStartChanged(true);
                                OnAppStartNavigationModelChanged(typeof(LoginViewModel));
                            }
                            else if (state == BootState.ShowEnterVerficationCode)
                            {
                                this.RegisterAppStart<WelcomeRootViewModel>();
                                OnRegisteredAppStartChanged(true);
                                OnAppStartNavigationModelChanged(typeof(ActivationCodeViewModel));
                            }
                            else if (state == BootState.ShowCreateProfilePrompt)
                            {
                                // ShowCreateProfilePrompt and ShowTestHexagon only report a type
                                // here; they neither call RegisterAppStart nor set
                                // HasRegisteredAppStart.
                                OnAppStartNavigationModelChanged(typeof(CreateProfilePromptViewModel));
                            }
                            else if (state == BootState.ShowTestHexagon)
                            {
                                OnAppStartNavigationModelChanged(typeof(SelectTestsHexagonViewModel));
                            }
                        }
                        else if (previousBootState == BootState.ShowEnterVerficationCode)
                        {
                            // After the verification code state, only a move to
                            // ShowCreateProfilePrompt reports a new type; any other state is only
                            // logged and remembered.
                            if (state == BootState.ShowCreateProfilePrompt)
                            {
                                OnAppStartNavigationModelChanged(typeof(CreateProfilePromptViewModel));
                            }
                        }
                        else
                        {
                            // From any other earlier state only ShowTestHexagon is acted on; for
                            // example, Processing to ShowLogin registers the start, ShowLogin to
                            // ShowTestHexagon reports SelectTestsHexagonViewModel, and
                            // ShowTestHexagon to ShowLogin changes nothing.
                            if (state == BootState.ShowTestHexagon)
                            {
                                OnAppStartNavigationModelChanged(typeof(SelectTestsHexagonViewModel));
                            }
                        }

                        // Every emission is logged, including transitions the branches above
                        // ignore.
                        LogService.SharedLogService.Info($"Transition {previousBootState} to {state} in boot state");

                        // Updated after the branches run, so the next emission is compared with
                        // this one; repeated Processing values keep routing through the first
                        // branch.
                        previousBootState = state;
                    });

        }

        public override void Initialize()
        {
            // The base initialization runs before the mapper is built and registered.
            base.Initialize();
            InitMapper();
        }

        private void InitMapper()
        {
            var mapperConfiguration = new MapperConfiguration(cfg =>
             {
                 // Maps User onto User, so one User can be copied into another through the mapper.
                 cfg.CreateMap<User, User>();

                 // ReverseMap also adds the IUserProfile to User direction, matching members by
                 // name.
                 cfg.CreateMap<User, IUserProfile>()
                             .ReverseMap()
                            ;
                 // Members whose names differ between the DTO and the profile are paired
                 // explicitly; all other members are matched by AutoMapper's name convention.
                 cfg.CreateMap<UserDto, IUserProfile>()
                            .ForMember(dest => dest.ReceiveCommunicationsFromEmployers, opts => opts.MapFrom(src => src.ReceiveComFromEmp))
                            .ForMember(dest => dest.ReceiveCommunicationsFromRenledor, opts => opts.MapFrom(src => src.ReceiveComFromRenledor))
                            .ForMember(dest => dest.AllowSearchingByEmployers, opts => opts.MapFrom(src => src.DetailsSearchableByEmp))
                            .ForMember(dest => dest.DisabilityMultiplier, opts => opts.MapFrom(src => src.DisabilityTimeMultiplier))

                            .ForMember(dest => dest.UndergraduateUniversity, opts => opts.MapFrom(src => src.BachelorUniversity))
                            .ForMember(dest => dest.UndergraduateDegreeType, opts => opts.MapFrom(src => src.BachelorDegreeType))
                            .ForMember(dest => dest.UndergraduateGrade, opts => opts.MapFrom(src => src.BachelorAttainment))
                            .ForMember(dest => dest.UndergraduateGraduationYear, opts => opts.MapFrom(src => src.BachelorDegreeYear))
                            .ForMember(dest => dest.UndergraduateSubject, opts => opts.MapFrom(src => src.BachelorDegreeSubjectText))

                            .ForMember(dest => dest.PostGraduateUniversity, opts => opts.MapFrom(src => src.PostGraduateUniversity))
                            .ForMember(dest => dest.PostGraduateDegreeType, opts => opts.MapFrom(src => src.PostGraduateDegreeType))
                            .ForMember(dest => dest.PostGraduateGrade, opts => opts.MapFrom(src => src.PostGraduateAttainment))
                            .ForMember(dest => dest.PostGraduateGraduationYear, opts => opts.MapFrom(src => src.PostGraduateDegreeYear))
                            .ForMember(dest => dest.PostGraduateSubject, opts => opts.MapFrom(src => src.PostGraduateDegreeSubjectText))
                            .ForMember(dest => dest.PostGraduateDegree, opts => opts.MapFrom(src => src.TakingPostGraduateDegree))

                        ;
                 // Written out pair by pair rather than with ReverseMap; each pair mirrors one in
                 // the UserDto to IUserProfile map, so a renamed member must be changed in both
                 // maps.
                 cfg.CreateMap<IUserProfile, UserDto>()
                              .ForMember(dest => dest.ReceiveComFromEmp, opts => opts.MapFrom(src => src.ReceiveCommunicationsFromEmployers))
                              .ForMember(dest => dest.ReceiveComFromRenledor, opts => opts.MapFrom(src => src.ReceiveCommunicationsFromRenledor))
                              .ForMember(dest => dest.DetailsSearchableByEmp, opts => opts.MapFrom(src => src.AllowSearchingByEmployers))
                              .ForMember(dest => dest.DisabilityTimeMultiplier, opts => opts.MapFrom(src => src.DisabilityMultiplier))

                              .ForMember(dest => dest.BachelorUniversity, opts => opts.MapFrom(src => src.UndergraduateUniversity))
                              .ForMember(dest => dest.BachelorDegreeType, opts => opts.MapFrom(src => src.UndergraduateDegreeType))
                              .ForMember(dest => dest.BachelorAttainment, opts => opts.MapFrom(src => src.UndergraduateGrade))
                              .ForMember(dest => dest.BachelorDegreeYear, opts => opts.MapFrom(src => src.UndergraduateGraduationYear))
                              .ForMember(dest => dest.BachelorDegreeSubjectText, opts => opts.MapFrom(src => src.UndergraduateSubject))

                              .ForMember(dest => dest.PostGraduateUniversity, opts => opts.MapFrom(src => src.PostGraduateUniversity))
                              .ForMember(dest => dest.PostGraduateDegreeType, opts => opts.MapFrom(src => src.PostGraduateDegreeType))
                              .ForMember(dest => dest.PostGraduateAttainment, opts => opts.MapFrom(src => src.PostGraduateGrade))
                              .ForMember(dest => dest.PostGraduateDegreeYear, opts => opts.MapFrom(src => src.PostGraduateGraduationYear))
                              .ForMember(dest => dest.PostGraduateDegreeSubjectText, opts => opts.MapFrom(src => src.PostGraduateSubject))
                              .ForMember(dest => dest.TakingPostGraduateDegree, opts => opts.MapFrom(src => src.PostGraduateDegree))
                        ;


             });

            // Builds the mapper from the configuration; member names are resolved when the
            // configuration is built.
            IMapper mapper = mapperConfiguration.CreateMapper();

            // Resolving IMapper from the Mvx container only works after Initialize has run,
            // because the mapper is registered here rather than in the constructor.
            Mvx.RegisterSingleton<IMapper>(mapper);

        }
    }

}
