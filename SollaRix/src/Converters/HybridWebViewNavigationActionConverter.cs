/*
 * Turns a bound view model into an Action<string> that a hybrid web view can call with JSON
 * messages from its page script. Each message is read once for its "command" field and then read
 * again as the matching JsBridge model. "navigate" messages go to Navigate, which runs a command
 * on the view model when its exact type handles the requested page, and "openurl" messages go to
 * OpenUrl.
 */
using System;
using System.Globalization;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Models;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class HybridWebViewNavigationActionConverter : IValueConverter
    {
        const string NavigateKey = "navigate";
        const string OpenUrlKey = "openurl";

        const string TncsKey = "TnCs";
        const string PrivacyPolicyKey = "PrivacyPolicy";
        const string LoginKey = "Login";
        const string SignupKey = "Signup";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no view model to act on, the binding gets no handler.
            if (value == null)
            {
                return null;
            }

            // The closure captures the view model, so every message handled later acts on the
            // object that was bound when Convert ran.
            return new Action<string>((data) =>
            {
                var command = JsonConvert.DeserializeObject<JsBridgeCommand>(data);      
                // A message whose command is missing or empty, or JSON that deserializes to null,
                // is ignored without error; any command other than the two keys throws.
                if (!string.IsNullOrEmpty(command?.Command))
                {
                    switch (command.Command)
                    {
                        case NavigateKey:
                            var navigateCommand = JsonConvert.DeserializeObject<JsBridgeNavigate>(data);
                            Navigate(navigateCommand, value);
                            break;
                        case OpenUrlKey:
                            var openUrlCommand = JsonConvert.DeserializeObject<JsBridgeOpenUrl>(data);
                            OpenUrl(openUrlCommand, value);
                            break;
                        default:
                            throw new Exception($"Unrecognised Command Key in {typeof(HybridWebViewNavigationActionConverter).FullName}");
                    }
                }
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static void OpenUrl(JsBridgeOpenUrl command, object viewModel)
        {
            // App shouldn't be opening urls, this is the webview using it to open a
            // link externally.
        }

        /// <summary>
        /// Matches page keys case-sensitively and compares the view model's exact runtime type, so
        /// a subclass does not match. For example {"command":"navigate","page":"Login"} with a
        /// SignupViewModel executes its LoginCommand; the same message with a LoginViewModel does
        /// nothing, while an unknown page throws.
        /// </summary>
        public static void Navigate(JsBridgeNavigate command, object viewModel)
        {
            switch (command.Page)
            {
                case TncsKey:
                    if (viewModel.GetType() == typeof(SignupViewModel))
                    {
                        (viewModel as SignupViewModel).TermsAndConditionsCommand.Execute(null);
                    }
                    break;
                case PrivacyPolicyKey:
                    if (viewModel.GetType() == typeof(SignupViewModel))
                    {
                        (viewModel as SignupViewModel).PrivacyPolicyCommand.Execute(null);
                    }
                    break;
                case LoginKey:
                    if (viewModel.GetType() == typeof (SignupViewModel))
                    {
                        (viewModel as SignupViewModel).LoginCommand.Execute(null);
                    }
                    break;
                case SignupKey:
                    if (viewModel.GetType() == typeof(LoginViewModel))
                    {
                        (viewModel as LoginViewModel).SignupCommand.Execute(null);
                    }
                    break;
                default:
                    throw new Exception($"Unrecognised Navigation Key in {typeof(HybridWebViewNavigationActionConverter).FullName}");
            }
        }
    }
}
