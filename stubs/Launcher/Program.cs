// Stands in for the phone: starts AlvoNia as Android does (the [Activity(MainLauncher = true)] activity, its
// OnCreate/OnResume, the activities it starts, a zenrozo:// link as Intent.Data), runs the app's main thread, keeps
// the app's data in one folder, and is the screen and the touch: it prints the visible page after each command
// read from stdin. Usage: dotnet run --project stubs/Launcher [-- [--data <folder>] [zenrozo://...]]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Application = Android.App.Application;
using Page = Xamarin.Forms.Page;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, link = null;
            for (var i = 0; i < args.Length; i++)
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                    link = args[i];
            var phone = new Phone(data ?? Path.Combine(Path.GetTempPath(), "AlvoNia-" + Guid.NewGuid().ToString("N")));
            Console.WriteLine("[phone] data folder " + phone.DataFolder);
            try
            {
                phone.Start(link);
                Console.Write(phone.Show());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    Console.WriteLine("> " + line.Trim());
                    if (!phone.Do(line.Trim()))
                        break;
                    Console.Write(phone.Show());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[phone] the app crashed: " + e);
                return 1;
            }
            return 0;
        }
    }

    /// <summary>The device: its main thread, the app's activities (the back stack), its screen and touch.</summary>
    public class Phone
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        readonly List<Activity> _activities = new List<Activity>();
        AlertArguments _alert;
        Page _shown;

        /// <summary>A Forms alert (Page.DisplayAlert) waiting for its answer.</summary>
        AlertArguments Alert => _alert?.Result.Task.IsCompleted == false ? _alert : null;

        /// <summary>The app's data (preferences, files, database) go to the folder; this thread becomes the main thread.</summary>
        public Phone(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Application.DataFolder = DataFolder;
            PCLStorage.FileSystem.LocalStoragePath = Path.Combine(DataFolder, "files");
            MainLooper.Prepare();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => _alert = alert);
        }

        public string DataFolder { get; }

        public Activity Top => _activities.LastOrDefault();

        /// <summary>The page on the screen: the top modal, else the main page, down to the current page of its containers.</summary>
        public Page Page
        {
            get
            {
                var main = Xamarin.Forms.Application.Current?.MainPage;
                var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        /// <summary>Taps the app's icon (or follows a link to it): the main launcher activity starts, and the phone waits for a page.</summary>
        public void Start(string link = null)
        {
            var main = Assembly.Load("AlvoNia").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Application.Context, main);
            if (link != null)
            {
                intent.Action = Intent.ActionView;
                intent.Data = Android.Net.Uri.Parse(link);
            }
            Launch(intent);
            for (var clock = Stopwatch.StartNew(); Page == null && clock.Elapsed < TimeSpan.FromSeconds(60);)
                Settle();
        }

        /// <summary>Android's part of StartActivity: the top activity pauses (and leaves if NoHistory), the new one is created and resumed.</summary>
        void Launch(Intent intent)
        {
            var top = Top;
            if (top != null)
            {
                top.PerformPause();
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    _activities.Remove(top);
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            _activities.Add(activity);
            Console.WriteLine("[phone] start " + intent.Component.Name + (intent.Data != null ? " with " + intent.Data : ""));
            activity.PerformCreate(null);
            activity.PerformResume();
        }

        /// <summary>Runs the main thread until it has been idle a moment, starting any activity asked for meanwhile.</summary>
        public void Settle()
        {
            MainLooper.Pump(Quiet);
            while (Application.StartedActivities.TryDequeue(out var intent))
            {
                Launch(intent);
                MainLooper.Pump(Quiet);
            }
            Draw();
            var page = Page;
            if (page != _shown)
            {
                // As Android's Forms platform does when a page leaves or reaches the window.
                _shown?.SendDisappearing();
                _shown = page;
                page?.SendAppearing();
                MainLooper.Pump(Quiet);
            }
        }

        /// <summary>The display gives each page on it its size (in dp) when it first shows; Forms lays it out from there.</summary>
        void Draw()
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            var screen = new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            var main = Xamarin.Forms.Application.Current?.MainPage;
            for (var page = main?.Navigation.ModalStack.LastOrDefault() ?? main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                if (page.Width <= 0)
                    page.Layout(screen);
        }

        /// <summary>One command; false when the phone is done.</summary>
        public bool Do(string line)
        {
            var space = line.IndexOf(' ');
            var (verb, rest) = space < 0 ? (line, "") : (line.Substring(0, space), line.Substring(space + 1).Trim());
            var overlay = Screen.Read(Dialog.Current, Alert);
            var touchable = overlay.Count > 0 ? overlay : Screen.Read(Page);
            switch (verb)
            {
                case "tap":
                    Touch(touchable.Where(i => i.Tap != null && !i.Kind.StartsWith("row")), rest);
                    break;
                case "select":
                    Touch(touchable.Where(i => i.Kind.StartsWith("row")), rest);
                    break;
                case "type":
                    var field = touchable.Where(i => i.Kind == "entry")
                        .SelectMany(i => i.Names.Select(n => (Item: i, Name: n)))
                        .Where(f => rest.StartsWith(f.Name + " ", StringComparison.OrdinalIgnoreCase) || rest.Equals(f.Name, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(f => f.Name.Length).FirstOrDefault();
                    if (field.Item == null)
                        Console.WriteLine("[phone] no field named so: " + rest);
                    else
                        ((InputView)field.Item.Element).Text = rest.Substring(Math.Min(rest.Length, field.Name.Length + 1));
                    break;
                case "swipe":
                    // A swipe to the left shows a carousel's next item, to the right its previous one.
                    var carousel = touchable.Select(i => i.Element).OfType<CarouselView>().FirstOrDefault();
                    var count = carousel?.ItemsSource?.Cast<object>().Count() ?? 0;
                    if (count == 0)
                        Console.WriteLine("[phone] nothing to swipe");
                    else
                        carousel.Position = Math.Clamp(carousel.Position + (rest == "right" ? -1 : 1), 0, count - 1);
                    break;
                case "back":
                    if (!Back())
                        return false;
                    break;
                case "wait":
                    var seconds = double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1;
                    for (var clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromSeconds(seconds);)
                        Settle();
                    break;
                case "pause":
                    Top?.PerformPause();
                    break;
                case "resume":
                    Top?.PerformResume();
                    break;
                case "quit":
                    Top?.PerformPause();
                    return false;
                default:
                    Console.WriteLine("[phone] commands: tap <text>, type <field> <text>, select <row>, swipe [left|right], back, wait <seconds>, pause, resume, quit");
                    return true;
            }
            Settle();
            return true;
        }

        /// <summary>A touch on the first item whose text is the given text, else the first that contains it.</summary>
        static void Touch(IEnumerable<Item> items, string text)
        {
            var list = items.ToList();
            var item = list.FirstOrDefault(i => i.Text.Equals(text, StringComparison.OrdinalIgnoreCase) || i.Names.Contains(text, StringComparer.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                Console.WriteLine("[phone] nothing to touch named: " + text);
            else if ((item.Element as VisualElement)?.IsEnabled == false)
                Console.WriteLine("[phone] disabled: " + item.Text);
            else
                item.Tap();
        }

        /// <summary>
        /// Android's back button: an alert or dialog is cancelled; else the page may handle it, a modal is closed;
        /// at the root the app's activity finishes (false: the phone is left on its home screen).
        /// </summary>
        bool Back()
        {
            var main = Xamarin.Forms.Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (Alert != null)
                Alert.SetResult(false);
            else if (Dialog.Current != null)
                Dialog.Current.Dismiss();
            else if ((modal ?? main)?.SendBackButtonPressed() != true)
            {
                if (modal == null)
                {
                    Console.WriteLine("[phone] back at the root: the app closes");
                    Top?.PerformPause();
                    return false;
                }
                main.Navigation.PopModalAsync();
            }
            return true;
        }

        /// <summary>The screen as text: the page's name and title, its items, then any dialog or alert.</summary>
        public string Show()
        {
            var page = Page;
            var text = new StringBuilder();
            var modal = Xamarin.Forms.Application.Current?.MainPage?.Navigation.ModalStack.Count ?? 0;
            text.AppendLine($"===== {page?.GetType().Name ?? "(no page)"}{(string.IsNullOrEmpty(page?.Title) ? "" : " \"" + page.Title + "\"")}{(modal > 0 ? " [modal]" : "")} =====");
            foreach (var item in Screen.Read(page))
                text.AppendLine("  " + item);
            var overlay = Screen.Read(Dialog.Current, Alert);
            if (overlay.Count > 0)
                text.AppendLine("  ----- dialog -----");
            foreach (var item in overlay)
                text.AppendLine("  " + item);
            return text.AppendLine("=====").ToString();
        }
    }
}
