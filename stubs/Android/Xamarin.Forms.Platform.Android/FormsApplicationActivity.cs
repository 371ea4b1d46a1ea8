// Stand-in for Xamarin.Forms.Platform.Android.FormsApplicationActivity: the activity that shows a Forms
// Application (the launcher draws Application.Current's pages).
namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
        }
    }
}
