/*
 * Defines navigation-mode strings and two prebuilt MvxBundles that carry one of them under the
 * "navigationMode" key, ready to pass when showing a view model. It also holds two integer year
 * offsets.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ObsaVik.ViewModels
{
    public class ViewModelConstants
    {
        public const string NavigationModeKey = "navigationMode";
        public const string NavigationModeClearStack = "clearStack";
        public const string NavigationModeClearStackCloseModals = "clearStackCloseModals";
        public const string NavigationModeModal = "modal";
        public const string NavigationModeTestInternal = "testInternal";
        public const string NavigationModeTestInternalModal = "testInternalModal";
        public const string NavigationModeTestPopOnceAndPush = "testPopOnceAndPush";
        public const string NavigationModePopOnceAndPush = "popOnceAndPush";

        public const string NavigationModeReplaceRoot = "replaceRoot";


            /// <summary>
            /// Both bundles are built once in the static constructor, before the class is first
            /// used.
            /// </summary>
            static public MvxBundle NavigationModeClearBundle;
            static public MvxBundle NavigationModePopOnceAndPushBundle;

            /// <summary>
            /// A new dictionary is created for each bundle, so each bundle gets exactly one entry
            /// of its own.
            /// </summary>
            static ViewModelConstants()
            {
                   var dict = new Dictionary<string,string>();
                   dict[NavigationModeKey] = NavigationModeClearStack;
                   NavigationModeClearBundle = new MvxBundle(dict);

                   dict = new Dictionary<string,string>();
                   dict[NavigationModeKey] = NavigationModePopOnceAndPush;
                   NavigationModePopOnceAndPushBundle = new MvxBundle(dict);

            }

        public const int StartYearDifference = 3;
        public const int EndYearDifference = 4;

    }
}
