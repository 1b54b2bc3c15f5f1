// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity and Forms.Init. Forms.Init installs a
// headless platform (no renderer): the main thread is the SynchronizationContext of the thread that calls it,
// timers and the animation ticker post to that thread, the named sizes are Android's, and pages are real
// Xamarin.Forms objects kept on a modal stack that the device stand-in (stubs/Phone) shows as text.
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

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            // Every start of the activity brings its own UI thread.
            var main = SynchronizationContext.Current ?? throw new InvalidOperationException("Forms.Init must run on the UI thread.");
            Device.PlatformServices = new Platform.Android.HeadlessPlatformServices(main);
            Ticker.SetDefault(Device.PlatformServices.CreateTicker());
            if (IsInitialized)
                return;
            Device.Info = new Platform.Android.HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.HeadlessSystemResources>();
            DependencyService.Register<IDeserializer, Platform.Android.HeadlessDeserializer>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Platform.Android.HeadlessPlatform.AlertOwner, Page.AlertSignalName,
                (page, args) => Platform.Android.HeadlessPlatform.Alerts.Add(args));
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        public Application Application { get; private set; }
        public HeadlessPlatform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application = application;
            Platform = new HeadlessPlatform(application);
            application.SendStart();
        }

        // The back key goes to the top page; a page that does not take it is closed, and on the first page the
        // app goes to the background.
        public override void OnBackPressed()
        {
            var top = Platform.ModalStack.LastOrDefault() ?? Application.MainPage;
            if (top != null && top.SendBackButtonPressed())
                return;
            if (Platform.ModalStack.Count > 0)
                Application.NavigationProxy.PopModalAsync();
            else
                base.OnBackPressed();
        }
    }

    // The application's navigation: the main page and the modal pages above it, with their Appearing and
    // Disappearing as a phone sends them.
    public class HeadlessPlatform : INavigation
    {
        internal static readonly object AlertOwner = new object();

        // DisplayAlert calls not yet answered; the device answers them (AlertArguments.SetResult).
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        readonly Application _application;
        readonly List<Page> _modal = new List<Page>();
        Page _main;

        public HeadlessPlatform(Application application)
        {
            _application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    SetMainPage(application.MainPage);
            };
            SetMainPage(application.MainPage);
        }

        public IReadOnlyList<Page> ModalStack => _modal.AsReadOnly();
        public IReadOnlyList<Page> NavigationStack => _main == null ? new List<Page>() : new List<Page> { _main };

        void SetMainPage(Page page)
        {
            if (page == _main)
                return;
            foreach (var modal in _modal.AsEnumerable().Reverse())
                modal.SendDisappearing();
            _modal.Clear();
            _main?.SendDisappearing();
            _main = page;
            if (page != null)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            (_modal.LastOrDefault() ?? _main)?.SendDisappearing();
            _modal.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = _modal.Last();
            _modal.RemoveAt(_modal.Count - 1);
            page.SendDisappearing();
            (_modal.LastOrDefault() ?? _main)?.SendAppearing();
            return Task.FromResult(page);
        }

        const string NoNavigationPage = "PushAsync is not supported globally on Android, please use a NavigationPage.";
        public Task PushAsync(Page page) => throw new InvalidOperationException(NoNavigationPage);
        public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException(NoNavigationPage);
        public Task<Page> PopAsync() => throw new InvalidOperationException(NoNavigationPage);
        public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException(NoNavigationPage);
        public Task PopToRootAsync() => throw new InvalidOperationException(NoNavigationPage);
        public Task PopToRootAsync(bool animated) => throw new InvalidOperationException(NoNavigationPage);
        public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException(NoNavigationPage);
        public void RemovePage(Page page) => throw new InvalidOperationException(NoNavigationPage);
    }

    public class HeadlessPlatformServices : IPlatformServices
    {
        readonly SynchronizationContext _main;

        public HeadlessPlatformServices(SynchronizationContext main)
        {
            _main = main;
        }

        public bool IsInvokeRequired => SynchronizationContext.Current != _main;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, whatever the system setting; Xamarin.Forms on Android reads the
        /// night-mode bits of the current configuration and can answer Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _main.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker(_main);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Android's sizes in scaled pixels.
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

        /// <summary>
        /// Every name gives Color.Default here; Xamarin.Forms on Android resolves the platform
        /// color names, such as the theme's accent color, from the current theme.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken);
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

        /// <summary>
        /// This only writes a line to the console; Xamarin.Forms on Android starts an activity with
        /// a view intent for the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[device] open {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _main.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication() => Console.WriteLine("[device] the app quits");

        /// <summary>
        /// The view is not measured here: the height is always 40 and the width is the constraint,
        /// capped at 360. Xamarin.Forms on Android measures the view's native renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 360), 40));
    }

    // The app's isolated storage (where Forms caches images loaded from a URL): a folder in the cache.
    class HeadlessStorage : IIsolatedStorageFile
    {
        readonly string _root = Path.Combine(Environment.GetEnvironmentVariable("BELLENO_CACHE") ?? Path.Combine(Path.GetTempPath(), "belleno-cache"), "isolated");

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Full(path)));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    // Animation frames every 16 ms on the main thread, so that animations run to their end.
    class HeadlessTicker : Ticker
    {
        readonly SynchronizationContext _main;
        Timer _timer;

        public HeadlessTicker(SynchronizationContext main)
        {
            _main = main;
        }

        protected override void EnableTimer() =>
            _timer = new Timer(_ => _main.Post(__ => SendSignals(16), null), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    // A phone screen of 1080 x 1920 pixels at 2.75 pixels a unit.
    public class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The sizes here are fixed; Xamarin.Forms on Android reads them from the display metrics
        /// of the device.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
        public override double ScalingFactor => 2.75;
    }

    // Application.Properties, kept for the life of the device.
    public class HeadlessDeserializer : IDeserializer
    {
        /// <summary>
        /// The properties live in a static field for the life of the process only. The
        /// Xamarin.Forms deserializer writes Application.Properties to a file in isolated storage,
        /// so they outlive a restart.
        /// </summary>
        static IDictionary<string, object> _properties = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(_properties));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// This returns an empty dictionary here; Xamarin.Forms on Android fills it with the
        /// platform text styles behind the Device.Styles keys.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
