/*
 * Helps an MvvmCross presenter turn view model requests into view models and Xamarin.Forms pages.
 * CreatePage(request) resolves a page by the view model type's name. It first tries a fixed table
 * of known names, then looks for a page type by naming convention in the pages assembly. Pages
 * found by convention are built through compiled constructor delegates cached per type, so
 * reflection runs only the first time each page type is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SollaRix.Pages;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;
using SollaRix.Pages.Settings;
using SollaRix.Pages.Tests;
using SollaRix.Pages.Schemes;
using SollaRix.Pages.CreateProfile;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace SollaRix
{
	public static class MvxPresenterHelpers
    {
        private delegate T ObjectActivator<T>();

        static Dictionary<Type, Delegate> s_ctorCache = new Dictionary<Type, Delegate>();

        /// <summary>
        /// Uses whatever IMvxViewModelLoader is registered in the container, so setup must have
        /// registered one before this is called.
        /// </summary>
        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModelLoader = Mvx.Resolve<IMvxViewModelLoader>();

            return viewModelLoader.LoadViewModel(request, null);
        }

        public static ContentPage CreatePage(MvxViewModelRequest request)
        {
            var name = request.ViewModelType.Name;

            // A BootViewModel request yields no page, so callers must handle null here as well as
            // for an unknown view model.
            if (name == "BootViewModel")
                return null;

            return CreatePage(name);
        }

        private static ContentPage CreatePage(string viewModelName)
        {
            // The switch is tried first so that listed pages are built with a direct constructor
            // call, avoiding the assembly scan below.
            var quickPage = QuickCreatePage(viewModelName);
            if (quickPage != null)
            {
                return quickPage;
            }

            // Replace changes every occurrence, e.g. "SettingsViewModel" becomes "SettingsPage";
            // the page type must carry that exact name.
            var pageName = viewModelName.Replace("ViewModel", "Page");

            // Only types in the assembly that holds WelcomeRootPage are searched, and the first
            // creatable type with a matching name wins.
            var pageType = typeof (SollaRix.Pages.WelcomeRootPage)
                .GetTypeInfo()
                .Assembly.CreatableTypes()
                .FirstOrDefault(t => t.Name == pageName);

            if (pageType == null)
            {
                Mvx.Trace("Page not found for {0}", pageName);
                return null;
            }

            return Create<ContentPage>(pageType);
        }

        static ContentPage QuickCreatePage(string viewModelName)
        {
            switch (viewModelName)
            {
                case "BootViewModel":
                    return new BootPage();
                case "WelcomeRootViewModel":
                    return new WelcomeRootPage();
                case "LoginViewModel":
                    return new LoginPage();
                case "SignupViewModel":
                    return new SignupPage();
                case "ActivationCodeViewModel":
                    return new ActivationCodePage();
                case "ResetPasswordViewModel":
                    return new ResetPasswordPage();
                case "CreateProfilePromptViewModel":
                    return new CreateProfilePromptPage();

                case "ProfileSchoolAndCollegeViewModel":
                    return new ProfileSchoolAndCollegePage();
                case "ProfileUniversityUndergraduateViewModel":
                    return new ProfileUniversityUndergraduatePage();
                case "ProfileUniversityPostGraduateViewModel":
                    return new ProfileUniversityPostGraduatePage();


                case "SelectTestsHexagonViewModel":
                    return new SelectTestsHexagonPage();
                case "NewPasswordViewModel":
                    return new NewPasswordPage();
                
                case "DoTestViewModel":
                    return new DoTestPage();
                case "ReviewApplicationViewModel":
                    return new ReviewApplicationPage();
                case "PracticeResultsViewModel":
                    return new PracticeResultsPage();

                case "DiversityViewModel":
                    return new DiversityPage();
                case "DiversitySelectionViewModel":
                    return new DiversitySelectionPage();

                case "ProfileCompletedViewModel":
                    return new ProfileCompletedPage();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds and compiles a lambda that calls the type's first public constructor, stores it
        /// in s_ctorCache, and invokes it. That constructor must take no parameters, since the
        /// expression passes no arguments. A result not assignable to T comes back as null.
        /// </summary>
        static T Create<T>(Type type) where T : class
        {
            if (!s_ctorCache.ContainsKey(type))
            {
                var firstConstructor = type.GetConstructors().First();

                NewExpression newExp = Expression.New(firstConstructor);
                var newLambda = Expression.Lambda(typeof(ObjectActivator<T>), newExp);
                Delegate del = newLambda.Compile();
                s_ctorCache[type] = del;
            }

            return s_ctorCache[type].DynamicInvoke() as T;
        }
    }
}
