// Stands in for Xamarin.Forms.Platform.Android's AndroidPlatformServices: what Forms core asks of the platform
// (main-thread dispatch through MainLooper, timers, animation ticks, assemblies to scan, named sizes, streams, storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly Assembly _appAssembly;

        public PlatformServices(Assembly appAssembly)
        {
            _appAssembly = appAssembly;
        }

        public bool IsInvokeRequired => !MainLooper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        /// <summary>
        /// The loaded assemblies plus the app's own (those beside it in the app folder, followed from the
        /// activity's assembly and the loaded ones), so [Dependency] and [ExportRenderer] of a not yet
        /// loaded part are found, as they are in an APK.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            var pending = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Append(_appAssembly));
            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                if (assembly.IsDynamic || found.ContainsKey(assembly.FullName))
                    continue;
                found[assembly.FullName] = assembly;
                if (!IsAppAssembly(assembly))
                    continue;
                foreach (var name in assembly.GetReferencedAssemblies())
                    if (File.Exists(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")))
                        pending.Push(Assembly.Load(name));
            }
            return found.Values.ToArray();
        }

        static bool IsAppAssembly(Assembly assembly) =>
            !string.IsNullOrEmpty(assembly.Location) && Path.GetDirectoryName(assembly.Location) == AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        /// <summary>Android's sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>A text's size from its length and font size; other views have no size of their own.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
            var fontSize = (view as IFontElement)?.FontSize > 0 ? ((IFontElement)view).FontSize : 14;
            if (text == null)
                return new SizeRequest(new Size(0, view is InputView ? fontSize * 1.5 : 0));
            var width = text.Length * fontSize * 0.5;
            var lines = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max(1, Math.Ceiling(width / widthConstraint));
            return new SizeRequest(new Size(Math.Min(width, double.IsInfinity(widthConstraint) ? width : widthConstraint), lines * fontSize * 1.2));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new FolderStorage(Path.Combine(global::Android.App.Application.DataFolder, "files"));

        /// <summary>The phone would hand the link to its browser; here it is reported on the console.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        /// <summary>Android runs the callback on the main thread again after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLooper.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>As on Android, Forms cannot quit the app.</summary>
        public void QuitApplication()
        {
        }

        class LooperTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => MainLooper.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>The app's private storage, where Forms caches downloaded images.</summary>
        class FolderStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public FolderStorage(string root)
            {
                _root = root;
            }

            string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
