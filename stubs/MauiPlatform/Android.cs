// Plain stand-in for the Android and Java.IO members that ClientService calls. The phone app runs
// on Android; here the program runs on a desktop, so there is no device: no telephony (signal 0),
// no system connectivity manager (ClientService falls back to Connectivity), a map chooser that is
// only logged, and a MediaStore whose Downloads collection is a Downloads folder in the user's home.
namespace Android.App
{
    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string TelephonyService = "phone";
        public const string ConnectivityService = "connectivity";

        public ContentResolver? ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// A desktop has neither a telephony nor an Android connectivity service.
        /// </summary>
        public object? GetSystemService(string name) => null;

        public void StartActivity(Intent intent)
        {
            Console.WriteLine($"StartActivity: {intent.Action} {intent.Data} ({intent.Title}); no device app can open it here.");
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NewTask = 0x10000000,
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri? data = null)
        {
            Action = action;
            Data = data;
        }

        public string Action { get; }
        public Android.Net.Uri? Data { get; private set; }
        public string? Title { get; private set; }

        public static Intent? CreateChooser(Intent target, string title)
        {
            return new Intent(target.Action, target.Data) { Title = title };
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent SetFlags(ActivityFlags flags) => this;
    }

    public class ContentValues : Dictionary<string, string>
    {
        public void Put(string key, string value) => this[key] = value;
    }

    /// <summary>
    /// Inserts a file into the Downloads folder under its display name and opens it for writing.
    /// </summary>
    public class ContentResolver
    {
        public Android.Net.Uri? Insert(Android.Net.Uri collection, ContentValues values)
        {
            Directory.CreateDirectory(collection.Path);
            return Android.Net.Uri.Parse(Path.Combine(collection.Path, Path.GetFileName(values[Android.Provider.MediaStore.IMediaColumns.DisplayName])));
        }

        public Stream? OpenOutputStream(Android.Net.Uri uri, string mode)
        {
            Console.WriteLine($"Saving {uri.Path}");
            return File.Create(uri.Path);
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private Uri(string value) => Path = value;

        public string Path { get; }

        public static Uri Parse(string value) => new Uri(value);

        public override string ToString() => Path;
    }

    public class Network
    {
    }

    public enum NetCapability
    {
        Internet = 12,
        Validated = 16,
    }

    public class NetworkCapabilities
    {
        public bool HasCapability(NetCapability capability) => false;
    }

    public class ConnectivityManager
    {
        public Network? ActiveNetwork => null;

        public NetworkCapabilities? GetNetworkCapabilities(Network network) => null;
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class IMediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string RelativePath = "relative_path";
        }

        public static class Downloads
        {
            public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse(
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Downloads"));
        }
    }
}

namespace Android.Telephony
{
    public class SignalStrength
    {
        public int Level => 0;
    }

    public class TelephonyManager
    {
        public SignalStrength? SignalStrength => null;
    }
}

namespace Android.Webkit
{
    /// <summary>
    /// Knows no types, so the caller's own extension table decides.
    /// </summary>
    public class MimeTypeMap
    {
        public static MimeTypeMap? Singleton { get; } = new MimeTypeMap();

        public string? GetMimeTypeFromExtension(string? extension) => null;
    }
}

namespace Java.IO
{
    public class File
    {
    }
}
