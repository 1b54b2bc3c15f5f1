// Stand-in for the device side of Xamarin.Essentials (the package's own build throws off a phone).
// What would leave the app (a link, a share sheet, a phone call) is printed as the device would open it;
// the cache folder is a real folder; the network state comes from this machine; the gallery is a folder
// named by BELLENO_GALLERY and there is no camera and no location fix.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Platform
    {
        /// <summary>
        /// Does nothing here, while the package's Init keeps the activity for its later device
        /// calls, and OnRequestPermissionsResult passes permission answers on to it.
        /// </summary>
        public static void Init(object activity, object bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[device] open {uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text, string title)
        {
            Console.WriteLine($"[device] share \"{title}\": {text}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[device] share \"{request.Title}\": {request.File.FullPath} ({request.File.ContentType})");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine($"[device] dial {number}");
    }

    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("BELLENO_CACHE") ?? Path.Combine(Path.GetTempPath(), "belleno-cache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Only Internet or None comes out: any interface that is up and not loopback counts as
        /// Internet. The package also reports Local and ConstrainedInternet from the phone's state.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up
                && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet : NetworkAccess.None;

        // The machine's network does not change under the app, so this is never raised.
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; }
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));
        public static void Vibrate(TimeSpan duration) => Console.WriteLine($"[device] vibrate {duration.TotalMilliseconds} ms");
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => throw new FeatureNotSupportedException("This device has no camera.");

        // The first picture of the gallery folder; none (cancelled) when the folder is empty or unset.
        public static Task<FileResult> PickPhotoAsync()
        {
            var dir = Environment.GetEnvironmentVariable("BELLENO_GALLERY");
            var file = dir != null && Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f).FirstOrDefault() : null;
            return Task.FromResult(file == null ? null : new FileResult(file));
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult<Location>(null);
    }

    public enum DeviceIdiom { Unknown, Phone, Tablet, Desktop, TV, Watch }

    public enum DevicePlatform { Unknown, Android, iOS, UWP }

    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed values; the package reads the idiom and platform of the device it runs
        /// on.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Clipboard
    {
        static string _text;

        /// <summary>
        /// The text stays in this class's field; the package puts it on the system clipboard.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }
}
