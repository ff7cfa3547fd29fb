// Plain stand-in for the Microsoft.Maui members that ClientService and the start call:
// Preferences kept in a small JSON file under the user's application data, Connectivity answered
// from System.Net.NetworkInformation, and MainThread running the action at once.
using System.Net.NetworkInformation;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        private static readonly object sync = new();

        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TalriNo", "preferences.json");

        public static string Get(string key, string defaultValue)
        {
            lock (sync)
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (sync)
            {
                var values = Read();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new()
                : new();
        }
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public class Connectivity : IConnectivity
    {
        public static IConnectivity Current { get; } = new Connectivity();

        private static event EventHandler<ConnectivityChangedEventArgs>? changed;

        /// <summary>
        /// Raised when the machine's network availability changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (changed == null)
                    NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
                changed += value;
            }
            remove
            {
                changed -= value;
                if (changed == null)
                    NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;
            }
        }

        private static void OnAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
        {
            // The arguments carry nothing here, whereas MAUI's carry the new NetworkAccess and
            // ConnectionProfiles, so handlers must read Connectivity.Current themselves.
            changed?.Invoke(null, new ConnectivityChangedEventArgs());
        }

        /// <summary>
        /// Any available interface counts as full Internet, so Local and ConstrainedInternet never
        /// come back, unlike MAUI, which checks that the network actually reaches the internet.
        /// </summary>
        public NetworkAccess NetworkAccess =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;

        public IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up)
                .Select(i => i.NetworkInterfaceType switch
                {
                    NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
                    NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet => ConnectionProfile.Ethernet,
                    NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
                    _ => ConnectionProfile.Unknown,
                })
                .Where(p => p != ConnectionProfile.Unknown)
                .Distinct()
                .ToList();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        /// <summary>
        /// Runs synchronously on the calling thread, whereas MAUI posts the action to the UI thread
        /// when it is called from another thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
    }
}
