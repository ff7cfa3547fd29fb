/*
 * Supplies Android-specific client features for a MAUI Blazor app: the online state, culture
 * switching, saving and opening files, launching map apps and checking the API version.
 * ConnectivityService listens to MAUI connectivity changes and waits for a burst of them to
 * settle. It then reads the Android network capabilities, may confirm reachability with an HTTP
 * HEAD probe, and raises its events on the main thread. ClientService subscribes to those events
 * in its constructor and re-raises them to its own subscribers. It also raises the plain online
 * event when its offline-variant switch flips. Both types detach their handlers in Dispose.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using Android.Webkit;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using System.Globalization;
using TalriNo.ClientMaui.Resources;
using File = Java.IO.File;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// Rozšíření OnlineStatusChangedEventArgs o validaci
    /// </summary>
    public class OnlineStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stav se změnil na online
        /// </summary>
        public bool IsOnline { get; set; }

        /// <summary>
        /// Připojení bylo ověřeno HTTP požadavkem
        /// </summary>
        public bool IsValidated { get; set; }

        /// <summary>
        /// Čas změny stavu
        /// </summary>
        public DateTime ChangeTime { get; set; }

        /// <summary>
        /// ChangeTime is taken in local time when the arguments are built, which is on the
        /// main-thread callback that raises the event.
        /// </summary>
        public OnlineStatusChangedEventArgs(bool isOnline, bool isValidated)
        {
            IsOnline = isOnline;
            IsValidated = isValidated;
            ChangeTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Implementace MAUI služeb klienta
    /// </summary>
    public class ClientService : iClientService, IDisposable
    {
        private readonly IJSRuntime _JS;
        private readonly NavigationManager _Navigation;
        private readonly IFileSaver _fileSaver;
        private readonly HttpClient _httpClient;
        private readonly ConnectivityService _connectivityService;
        /// <summary>
        /// When true, IsOnline reports offline whatever the network state is.
        /// </summary>
        private bool _useOffLineVariant;

        public bool UseOfflineVariant
        {
            get => _useOffLineVariant;
            set
            {
                if (_useOffLineVariant == value)
                    return;

                _useOffLineVariant = value;
                // Flipping the offline switch notifies the same subscribers as a real connectivity
                // change, so UI that depends on IsOnline refreshes. Setting the value it already
                // holds raises nothing.
                OnlineStatusChangedReal?.Invoke();
            }
        }

        public bool UseMaps
        {
            get => _useMaps;
            set
            {
                if (_useMaps == value)
                    return;

                _useMaps = value;
                UseMapsChangedReal?.Invoke();
            }
        }
        /// <summary>
        /// Maps are enabled by default, and UseMapsChanged fires only on an actual change.
        /// </summary>
        private bool _useMaps = true;

        private List<Action> onlineStatusChangedDelegates = new();
        private List<Action> useMapsChangedDelegates = new();

        public ClientService(
            HttpClient httpClient,
            IJSRuntime JS,
            NavigationManager Navigation,
            IFileSaver fileSaver,
            ConnectivityService connectivityService)
        {
            _JS = JS;
            _Navigation = Navigation;
            _fileSaver = fileSaver;
            _httpClient = httpClient;
            // This is the only dependency that is null-checked, because the constructor subscribes
            // to its events straight away.
            _connectivityService = connectivityService ?? throw new ArgumentNullException(nameof(connectivityService));

            // Přihlásíte se k událostem ConnectivityService
            _connectivityService.OnlineStatusChanged += OnConnectivityServiceStatusChanged;
            _connectivityService.OnlineStatusChangedDetailed += OnConnectivityServiceStatusChangedDetailed;
        }

        /// <summary>
        /// Relays ConnectivityService's plain event to the handlers attached through
        /// OnlineStatusChanged.
        /// </summary>
        private void OnConnectivityServiceStatusChanged()
        {
            OnlineStatusChangedReal?.Invoke();
        }

        private void OnConnectivityServiceStatusChangedDetailed(object? sender, OnlineStatusChangedEventArgs e)
        {
            // The original event arguments are passed on unchanged, but the sender becomes this
            // ClientService, not the ConnectivityService.
            OnlineStatusChangedDetailedReal?.Invoke(this, e);
        }

        public CultureInfo Culture
        {
            get { return CultureInfo.CurrentCulture; }
            set
            {
                // A new culture is applied by changing the process-wide default cultures and
                // reloading, not by changing the current thread's culture. Assigning the current
                // culture again does nothing.
                if (CultureInfo.CurrentCulture != value)
                {
                    CultureInfo.DefaultThreadCurrentCulture = value;
                    CultureInfo.DefaultThreadCurrentUICulture = value;
                    // The culture name is persisted under the "blazorCulture" preference key, so
                    // it survives the reload and later restarts.
                    Preferences.Set("blazorCulture", value.Name);
                    // A forced load of the current URI restarts the Blazor app, so components and
                    // resources are rebuilt under the new default culture.
                    _Navigation.NavigateTo(_Navigation.Uri, forceLoad: true);
                }
            }
        }

        // ========== EVENT PROPAGACE Z CONNECTIVITYSERVICE ==========

        /// <summary>
        /// Událost změny online stavu (přepojení ConnectivityService)
        /// </summary>
        public event Action OnlineStatusChanged
        {
            add
            {
                // Handlers go into the private event, which both the connectivity relay and the
                // UseOfflineVariant setter invoke.
                OnlineStatusChangedReal += value;
                onlineStatusChangedDelegates.Add(value);
            }
            remove
            {
                OnlineStatusChangedReal -= value;
                onlineStatusChangedDelegates.Remove(value);
            }
        }
        private event Action? OnlineStatusChangedReal;

        /// <summary>
        /// Podrobná událost změny online stavu (přepojení ConnectivityService)
        /// </summary>
        public event EventHandler<OnlineStatusChangedEventArgs> OnlineStatusChangedDetailed
        {
            // Only ConnectivityService raises this event, through the relay. The offline switch
            // does not raise it.
            add => OnlineStatusChangedDetailedReal += value;
            remove => OnlineStatusChangedDetailedReal -= value;
        }
        private event EventHandler<OnlineStatusChangedEventArgs>? OnlineStatusChangedDetailedReal;

        public event Action UseMapsChanged
        {
            add
            {
                UseMapsChangedReal += value;
                useMapsChangedDelegates.Add(value);
            }
            remove
            {
                UseMapsChangedReal -= value;
                useMapsChangedDelegates.Remove(value);
            }
        }
        private event Action? UseMapsChangedReal;

        // ========== DELEGOVÁNÍ NA CONNECTIVITYSERVICE ==========

        /// <summary>
        /// Rychlý synchronní dotaz (použití ConnectivityService s cokoliv cache)
        /// </summary>
        public bool IsOnlineEnable()
        {
            // Použití cached hodnoty, které je aktualizováno události
            return _connectivityService.IsOnlineEnable();
        }

        /// <summary>
        /// Example: with UseOfflineVariant true, this returns false even on a validated WiFi
        /// connection. Otherwise it returns ConnectivityService's cached answer, which is refreshed
        /// at most every 3 seconds.
        /// </summary>
        public bool IsOnline()
        {
            if (UseOfflineVariant)
                return false;
            return IsOnlineEnable();
        }

        /// <summary>
        /// Síla signálu
        /// </summary>
        /// <returns>0=X 1=| 2=|| 3=||| 4=||||</returns>
        public int GetSignalStrength()
        {
            try
            {
                // The Telephony manager is looked up on the application context, so this works
                // without an activity reference.
                var ctx = Android.App.Application.Context;
                var tm = ctx.GetSystemService(Context.TelephonyService) as TelephonyManager;
                if (tm == null) return 0;

                var strength = tm.SignalStrength;
                // SignalStrength.Level is already on the 0–4 scale described above. A missing
                // manager, missing strength or any exception returns 0, the same value as "no
                // signal".
                return strength != null ? strength.Level : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Získá podrobnější informaci o typu připojení
        /// </summary>
        public string GetConnectionType()
        {
            return _connectivityService.GetConnectionType();
        }

        /// <summary>
        /// Zda bylo připojení ověřeno systémem
        /// </summary>
        public bool GetValidatedStatus()
        {
            return _connectivityService.GetValidatedStatus();
        }

        #region File operations

        private Task OpenFileOnAndroid(Android.Net.Uri contentUri, string fileName)
        {
            try
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(contentUri, GetMimeTypeFromFileName(fileName));
                // NewTask is required because the activity is started from the application
                // context. GrantReadUriPermission lets the chosen app read the content URI
                // produced by SaveFileAsync.
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);

                var chooser = Intent.CreateChooser(intent, "Otevřít soubor");
                if (chooser != null)
                {
                    // The flags are repeated on the chooser intent because the chooser, not the
                    // inner intent, is the activity that is actually started.
                    chooser.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
                    Android.App.Application.Context.StartActivity(chooser);
                }
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                // Failures are reported through a fire-and-forget toast, and the method still
                // completes. An error opening the file therefore never reaches SaveFileAsync's
                // catch block.
                Task.Run(async () =>
                {
                    var t = Toast.Make("Není k dispozici aplikace pro otevření tohoto typu souboru", ToastDuration.Short);
                    await t.Show();
                });
            }
            catch (System.Exception ex)
            {
                Task.Run(async () =>
                {
                    var t = Toast.Make("Nelze otevřít soubor: " + ex.Message, ToastDuration.Short);
                    await t.Show();
                });
            }
            return Task.CompletedTask;
        }

        private string GetMimeTypeFromFileName(string fileName)
        {
            // The extension is lowercased so that "Report.PDF" matches ".pdf". Android's map
            // expects it without the dot, so "pdf" is what gets looked up.
            var extension = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
            var mimeType = Android.Webkit.MimeTypeMap.Singleton?.GetMimeTypeFromExtension(extension?.TrimStart('.'));

            if (!string.IsNullOrEmpty(mimeType))
                return mimeType;

            // This table is used only when the platform map returns null or an empty string.
            // Anything not listed here, including a name with no extension, falls back to a
            // generic binary type.
            return extension switch
            {
                ".pdf" => "application/pdf",
                ".doc" => "application/msword",
                ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                ".xls" => "application/vnd.ms-excel",
                ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                ".zip" => "application/zip",
                ".gpx" => "application/gpx+xml",
                ".kml" => "application/vnd.google-earth.kml+xml",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".gif" => "image/gif",
                ".txt" => "text/plain",
                ".htm" or ".html" => "text/html",
                ".xml" => "text/xml",
                _ => "application/octet-stream"
            };
        }

        public bool IsOtherMapAppsAvailable()
        {
            return true;
        }

        public void OpenOtherMapApps(double latitude, double longitude, string title)
        {
            // Invariant formatting keeps a dot as the decimal separator. Under a culture such as
            // Czech, 50.08 would otherwise print as "50,08" and break the comma-separated geo
            // coordinates.
            string lat = latitude.ToString("G", CultureInfo.InvariantCulture);
            string lon = longitude.ToString("G", CultureInfo.InvariantCulture);

            // The point is given both as the geo target and as a query with a label in
            // parentheses. The title is URI-escaped, and a null title becomes an empty label.
            var geoUri = Android.Net.Uri.Parse(
                $"geo:{lat},{lon}?q={lat},{lon}({System.Uri.EscapeDataString(title ?? "")})");

            var intent = Intent.CreateChooser(
                new Intent(Intent.ActionView, geoUri),
                "Choose a map app");

            if (intent != null)
            {
                // SetFlags replaces every other flag with NewTask, which is needed to start an
                // activity from the application context.
                intent.SetFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }

        public async Task SaveFileAsync(string fileName, Stream stream)
        {
            try
            {
                var ctx = Android.App.Application.Context;
                var mimeType = GetMimeTypeFromFileName(fileName);

                var values = new ContentValues();
                // The file is added to the shared Downloads collection through MediaStore, so no
                // storage path or file permission is handled here. The display name is given
                // as-is.
                values.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                values.Put(MediaStore.IMediaColumns.MimeType, mimeType);

                values.Put(MediaStore.IMediaColumns.RelativePath, Android.OS.Environment.DirectoryDownloads);
                var resolver = ctx.ContentResolver;

                if (resolver == null)
                    throw new System.Exception("ContentResolver is null.");

                var collection = MediaStore.Downloads.ExternalContentUri;
                // Insert creates the entry and returns its content URI. That URI is both the
                // target of the write and what is passed to the viewer afterwards.
                var itemUri = resolver.Insert(collection, values);

                if (itemUri == null)
                    throw new System.Exception("Insert into MediaStore failed.");

                using (var outStream = resolver.OpenOutputStream(itemUri, "w"))
                {
                    if (outStream == null)
                        throw new System.Exception("OpenOutputStream returned null.");

                    // Copying starts at the source stream's current position and does not rewind
                    // it, so callers must pass a stream positioned at the data.
                    await stream.CopyToAsync(outStream);
                }

                // The viewer opens only after the output stream has been disposed at the end of
                // the using block, so the file is complete when another app reads it.
                await OpenFileOnAndroid(itemUri, fileName);
            }
            catch (System.Exception ex)
            {
                // Any failure before or during the write is shown as a long toast built from the
                // localized DocumentNotSaved format. The exception is not rethrown, so callers
                // cannot tell that the save failed.
                var t = Toast.Make(string.Format(ClientMauiResources.DocumentNotSaved, ex.Message), ToastDuration.Long);
                await t.Show();
            }
        }

        public async Task SaveFileAsync(string fileName, byte[] fileBytes)
        {
            // Wraps the bytes in a stream positioned at zero and delegates, so both overloads
            // share the same save, open and error path.
            await using (var memoryStream = new MemoryStream(fileBytes))
            {
                await SaveFileAsync(fileName, memoryStream);
            }
        }

        #endregion

        public bool IsStandAloneApp()
        {
            return true;
        }

        /// <summary>
        /// Returns null when the server cannot be reached, answers with a non-success status, or
        /// returns a body that is not an integer. Only HttpRequestException is turned into null;
        /// other exceptions from the request reach the caller.
        /// </summary>
        public async Task<bool?> CheckAPIVersion()
        {
            HttpResponseMessage response;
            try
            {
                response = await _httpClient.GetAsync("/api/Version/GetRequestedAPIVersion");
            }
            catch (HttpRequestException)
            {
                // The service is down or there is no network.
                return null;
            }
            if (!response.IsSuccessStatusCode)
                return null;

            // Example: a body of "5" is parsed to 5 and handed to VersionManager.CheckVersion,
            // whose result becomes the return value.
            if (int.TryParse(await response.Content.ReadAsStringAsync(), out int requestedAPIVersion))
            {
                return TalriNo.Shared.Managers.VersionManager.CheckVersion(requestedAPIVersion);
            }

            return null;
        }

        public bool IsFullScreenEnable()
        {
            return false;
        }

        // ========== CLEANUP ==========

        public void Dispose()
        {
            // Detaching stops the longer-lived ConnectivityService from holding and calling this
            // instance after it is disposed.
            if (_connectivityService != null)
            {
                _connectivityService.OnlineStatusChanged -= OnConnectivityServiceStatusChanged;
                _connectivityService.OnlineStatusChangedDetailed -= OnConnectivityServiceStatusChangedDetailed;
            }
        }
    }

    /// <summary>
    /// Centrální správce detekce stavu připojení
    /// </summary>
    public class ConnectivityService : IDisposable
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<ConnectivityService>? _logger;

        /// <summary>
        /// A one-shot timer, replaced on every connectivity event, so that only the last event of a
        /// burst is processed.
        /// </summary>
        private System.Threading.Timer? _connectivityDebounceTimer;
        /// <summary>
        /// Owns the cancellation of the HTTP probe that is running, so a newer change can abandon
        /// an older probe.
        /// </summary>
        private CancellationTokenSource? _httpProbeCancellation;

        /// <summary>
        /// A short-lived cache for IsOnlineEnable: the status and the moment it was read. Null
        /// forces a fresh read.
        /// </summary>
        private (bool Status, DateTime Time)? _onlineStatusCache;
        /// <summary>
        /// The last status the change handler published. It is compared against new readings to
        /// decide whether to raise events.
        /// </summary>
        private bool _cachedOnlineStatus;
        /// <summary>
        /// Written both by CheckConnectivityStatusAndroid as a side effect and by the change
        /// handler. It holds Android's Validated capability of the active network.
        /// </summary>
        private bool _cachedValidatedStatus;
        private DateTime _lastProbeTime = DateTime.MinValue;

        private static readonly TimeSpan CacheValidity = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan DebounceDelay = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan HttpProbeTimeout = TimeSpan.FromSeconds(2);
        /// <summary>
        /// At most one probe runs per 30 seconds, so flapping networks do not trigger repeated HTTP
        /// requests.
        /// </summary>
        private static readonly TimeSpan MinProbeInterval = TimeSpan.FromSeconds(30);

        public event Action? OnlineStatusChanged;
        public event EventHandler<OnlineStatusChangedEventArgs>? OnlineStatusChangedDetailed;

        public ConnectivityService(HttpClient httpClient, ILogger<ConnectivityService>? logger = null)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _logger = logger;

            // The initial status is read synchronously, so the cached value is meaningful before
            // any change event arrives.
            _cachedOnlineStatus = CheckConnectivityStatus();

            // Connectivity.ConnectivityChanged is static, so it keeps this instance reachable
            // until Dispose detaches the handler.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            // Example: three events 100 ms apart each restart the 300 ms delay, so the handler
            // runs once, 300 ms after the third event.
            _connectivityDebounceTimer?.Dispose();

            _connectivityDebounceTimer = new System.Threading.Timer(
                async _ => await HandleConnectivityChangeAsync(),
                null,
                DebounceDelay,
                System.Threading.Timeout.InfiniteTimeSpan);
        }

        private async Task HandleConnectivityChangeAsync()
        {
            // Cancels a probe still running from an earlier change, so its stale result does not
            // overwrite the newer one.
            _httpProbeCancellation?.Cancel();
            _httpProbeCancellation?.Dispose();
            _httpProbeCancellation = new CancellationTokenSource();

            try
            {
                // Read before CheckConnectivityStatus, which refreshes the cached validated flag.
                bool previousValidated = _cachedValidatedStatus;
                bool localOnlineStatus = CheckConnectivityStatus();
                // Reads the validated flag that CheckConnectivityStatus has just refreshed.
                bool validated = GetValidatedStatusInternal();

                // The probe runs only when Android reports internet capability without validation,
                // and only if the throttle allows it. If the probe fails, the local status is
                // downgraded to offline.
                if (localOnlineStatus && !validated && ShouldPerformProbe())
                {
                    localOnlineStatus = await PerformHttpProbeAsync(_httpProbeCancellation.Token);
                    // The probe time is recorded only after a probe, so the 30-second throttle
                    // counts from the last real request.
                    _lastProbeTime = DateTime.Now;
                }

                // Events fire when either the online status or the validated flag changes.
                // Example: staying online while becoming validated still notifies listeners.
                if (_cachedOnlineStatus != localOnlineStatus || previousValidated != validated)
                {
                    _cachedOnlineStatus = localOnlineStatus;
                    _cachedValidatedStatus = validated;
                    // Clearing the short-lived cache makes the next IsOnlineEnable call re-read
                    // the network instead of returning a value up to 3 seconds old.
                    _onlineStatusCache = null;

                    // The handler runs on a timer thread, so subscribers, typically UI, are called
                    // on the main thread. The values passed are the locals captured at this point.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        OnlineStatusChanged?.Invoke();

                        var eventArgs = new OnlineStatusChangedEventArgs(localOnlineStatus, validated);
                        OnlineStatusChangedDetailed?.Invoke(this, eventArgs);
                    });
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Chyba při zpracování změny připojení");
            }
        }

        public bool IsOnlineEnable()
        {
            // Example: a read at t=0 s is reused for calls at t=2 s. A call at t=4 s queries
            // Android again and restarts the window.
            if (_onlineStatusCache is (var status, var time) && DateTime.Now - time < CacheValidity)
            {
                return status;
            }

            bool current = CheckConnectivityStatus();
            _onlineStatusCache = (current, DateTime.Now);
            return current;
        }

        private bool GetValidatedStatusInternal()
        {
            return _cachedValidatedStatus;
        }

        public bool GetValidatedStatus()
        {
            return GetValidatedStatusInternal();
        }

        private bool ShouldPerformProbe()
        {
            // True for the first probe ever, or once 30 seconds have passed since the last one.
            return _lastProbeTime == DateTime.MinValue ||
                   DateTime.Now - _lastProbeTime >= MinProbeInterval;
        }

        /// <summary>
        /// Získá podrobnější informaci o typu připojení
        /// </summary>
        public string GetConnectionType()
        {
            try
            {
                var profiles = Connectivity.Current.ConnectionProfiles;

                // Profiles are checked in a fixed order, so a device on both WiFi and cellular
                // reports "WiFi". Errors and unlisted profiles give "Neznámý".
                if (profiles.Contains(ConnectionProfile.WiFi))
                    return "WiFi";
                if (profiles.Contains(ConnectionProfile.Ethernet))
                    return "Ethernet";
                if (profiles.Contains(ConnectionProfile.Cellular))
                    return "Mobilní data";
                if (profiles.Contains(ConnectionProfile.Bluetooth))
                    return "Bluetooth";

                return "Neznámý";
            }
            catch
            {
                return "Neznámý";
            }
        }

        private bool CheckConnectivityStatus()
        {
            return CheckConnectivityStatusAndroid();
        }

        private bool CheckConnectivityStatusAndroid()
        {
            try
            {
                var manager = Android.App.Application.Context
                    .GetSystemService(Context.ConnectivityService) as ConnectivityManager;

                // Without the Android manager, the check falls back to the cross-platform MAUI
                // API.
                if (manager == null)
                    return CheckConnectivityStatusMaui();

                var activeNetwork = manager.ActiveNetwork;
                // With no active network or no capabilities, the result is offline, and the cached
                // validated flag is left unchanged.
                if (activeNetwork == null)
                    return false;

                var capabilities = manager.GetNetworkCapabilities(activeNetwork);
                if (capabilities == null)
                    return false;

                bool hasInternet = capabilities.HasCapability(Android.Net.NetCapability.Internet);

                bool validated = capabilities.HasCapability(Android.Net.NetCapability.Validated);

                // This side effect keeps GetValidatedStatus current on every status check,
                // including the synchronous ones from IsOnlineEnable.
                _cachedValidatedStatus = validated;

                // The result is the Internet capability, not validation. A captive portal can
                // therefore report online while the validated flag stays false.
                return hasInternet;
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Chyba při kontrole připojení na Androidu, použití MAUI fallback");
                return CheckConnectivityStatusMaui();
            }
        }

        /// <summary>
        /// Kontrola online přes MAUI API
        /// </summary>
        private bool CheckConnectivityStatusMaui()
        {
            try
            {
                var access = Connectivity.Current.NetworkAccess;
                // Only NetworkAccess.Internet counts as online. Other access levels, such as
                // local-only or constrained, return false.
                if (access != NetworkAccess.Internet)
                    return false;

                var profiles = Connectivity.Current.ConnectionProfiles;

                if (profiles.Contains(ConnectionProfile.WiFi) ||
                    profiles.Contains(ConnectionProfile.Ethernet))
                {
                    return true;
                }

                if (profiles.Contains(ConnectionProfile.Cellular))
                {
                    return true;
                }

                return access == NetworkAccess.Internet;
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Chyba při kontrole připojení přes MAUI");
                return false;
            }
        }

        private async Task<bool> PerformHttpProbeAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The probe gives up after 2 seconds or when the change handler cancels it,
                // whichever comes first. Both cases return false.
                using var timeoutCts = new CancellationTokenSource(HttpProbeTimeout);
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken, timeoutCts.Token);

                // A HEAD request to the version endpoint is resolved against the HttpClient's
                // BaseAddress. Any response, including an error status code, counts as reachable.
                var request = new HttpRequestMessage(HttpMethod.Head, "/api/Version/GetRequestedAPIVersion");
                var response = await _httpClient.SendAsync(request, linkedCts.Token);

                return response != null;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (HttpRequestException)
            {
                return false;
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "Chyba při HTTP probe ověření");
                return false;
            }
        }

        public void Dispose()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _connectivityDebounceTimer?.Dispose();
            _connectivityDebounceTimer = null;
            _httpProbeCancellation?.Cancel();
            _httpProbeCancellation?.Dispose();
            _httpProbeCancellation = null;
            _onlineStatusCache = null;
        }
    }
}
