/*
 * Gives user feedback on Android in three ways: an error banner driven by two observers, a native
 * alert dialog, and a popup from the app's layout with an optional link button. Details stores the
 * incoming message and default key. ShowOrHide then either fills the banner from those stored
 * values or hides and clears it, so Details must receive a value before ShowOrHide(true) for the
 * banner to show current text. Both dialogs are built on Forms.Context.
 */
using System;
using System.Reactive;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Renledor.Services;
using AlvoNia;
using ObsaVik;
using SollaRix.Helpers;
using SollaRix.Views.Controls;
using MvvmCross.Platform;
using Xamarin.Forms;

[assembly: Dependency(typeof(UserFeedbackService))]
namespace Renledor.Services
{
    public class UserFeedbackService : IUserFeedbackService
    {
        private IOpenUrlService _openUrlService;

        public string Message { get; private set; }

        private string _defaultMessageKey;
        public string DefaultMessageKey { get { return _defaultMessageKey; } private set { _defaultMessageKey = value; } }

        /// <summary>
        /// Static and replaced by each service that is constructed, so Visible and ShowOrHide act
        /// on the most recently created banner.
        /// </summary>
        public static ErrorBanner ErrorBanner;

        public bool Visible { get { return ErrorBanner.IsVisible; } }

        public UserFeedbackService(ILogService logService, IOpenUrlService openUrlService)
        {
            _openUrlService = openUrlService;
            Details = Observer.Create<UserFeedbackDetails>(details =>
            {
                Message = details.Message;
                DefaultMessageKey = details.DefaultMessageKey;
            });

            ShowOrHide = Observer.Create<bool>(ProcessShowOrHide);

            ErrorBanner = new ErrorBanner(logService);
        }

        private void ProcessShowOrHide(bool showOrHide)
        {
            if (showOrHide)
            {
                // Receives both the stored Message and DefaultMessageKey to produce the banner
                // text. This branch sets only Message and leaves IsVisible untouched.
                ErrorBanner.Message = StringHelpers.StringOrFetchForKey(Message, DefaultMessageKey);
            }
            else
            {
                // Need to call explicitly
                ErrorBanner.IsVisible = false;
                ErrorBanner.Message = String.Empty;
            }
        }

        public System.IObserver<UserFeedbackDetails> Details { get; private set; }
        public System.IObserver<bool> ShowOrHide { get; private set; }

        public void ShowAlert(UserFeedbackDetails details)
        {

            var alert = new AlertDialog.Builder(Xamarin.Forms.Forms.Context);

            alert.SetMessage(details.Message);
            alert.SetPositiveButton(details.Ok, (senderAlert, args) =>
            {
                // Process any action or pass if no action specified
                details.OkAction?.Invoke();
            });

            // The builder is prepared on the calling thread, but showing the dialog and touching
            // its views happen on the main thread, where Android UI work must run.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Creates and shows the Dialog built by the defined Builder
                var dialog = alert.Show();

                // The standard alert message view exists only after Show, which is why it is
                // looked up inside the same callback.
                var textView = (TextView)dialog.FindViewById(Android.Resource.Id.Message);
                // Hack
                textView.Gravity = GravityFlags.Center;
            });
        }

        public void ShowConfirmation(UserFeedbackDetails details)
        {
        }

        public void ShowLink(UserFeedbackDetails details)
        {
            // Uses the app's Popup layout; its title, message, link button and OK button are
            // looked up by id and filled in below.
            var dialog = new Dialog(Xamarin.Forms.Forms.Context);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.Popup);

            TextView titleTextView = dialog.FindViewById(Resource.Id.alert_title) as TextView;
            titleTextView.Text = details.Title;

            TextView messageTextView = dialog.FindViewById(Resource.Id.alert_message) as TextView;
            messageTextView.Text = details.Message;

            Android.Widget.Button linkButton = dialog.FindViewById(Resource.Id.reviewLinkButton) as Android.Widget.Button;
            // The link button is shown only when both a label and a URL are present. Otherwise it
            // is Gone and takes no layout space.
            if (string.IsNullOrEmpty(details.LinkLabel) || string.IsNullOrEmpty(details.LinkUrlString))
            {
                linkButton.Visibility = ViewStates.Gone;
            } else
            { 
                linkButton.Visibility = ViewStates.Visible;
                linkButton.Text = details.LinkLabel;
                linkButton.Click += (sender, e) =>
                {
                    // LinkAction runs before the URL is opened. An exception from either is logged
                    // with the URL and the exception message, and the dialog is dismissed in both
                    // cases.
                    try { 
                        details.LinkAction?.Invoke();
                        _openUrlService.OpenUrl(details.LinkUrlString);
                    }
                    catch (Exception ex)
                    {                     Mvx.Error("Error occured while opening the URI " + details.LinkUrlString + " from browser");                     Mvx.Error(ex.Message);                    }

                    dialog.Dismiss();
                };
            }
            Android.Widget.Button button = dialog.FindViewById(Resource.Id.alert_button) as Android.Widget.Button;
            button.Text = details.Ok;
            // This button dismisses first and then runs OkAction, the reverse of the link button,
            // which acts before dismissing.
            button.Click += (sender, e) =>
            {
                dialog.Dismiss();
                details.OkAction?.Invoke();
            };
            // A transparent window background leaves only what the Popup layout draws itself
            // visible.
            dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

            dialog.Show();
        }
    }
}
