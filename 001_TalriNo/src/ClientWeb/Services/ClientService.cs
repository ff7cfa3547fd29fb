using Android.Content;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Globalization;
using Microsoft.Maui.Networking;
using TalriNo.ClientMaui.Resources;
using TalriNo.SharedUI.Services;
using CommunityToolkit.Maui.Core;
using TalriNo.Shared.Managers;

namespace TalriNo.ClientWeb.Services;


/// <summary>
/// Android MAUI implementation of iClientService: it handles the offline toggle and connectivity
/// check, the UI culture, map-app hand-off through an Android intent, saving files with toast
/// feedback, and the API version check against the injected HttpClient.
/// </summary>
public class ClientService : iClientService
{
        private IJSRuntime _JS;
        private NavigationManager _Navigation;
        private IFileSaver _fileSaver;

        private HttpClient _httpClient;

        private bool _useOffLineVariant;
        public bool UseOfflineVariant
        {
            get { return _useOffLineVariant; }
            // The event fires on every assignment, even when the value does not change, so
            // subscribers may be notified redundantly.
            set
            {
                _useOffLineVariant = value;
                OnlineStatusChangedReal?.Invoke();
            }
        }


        public ClientService(HttpClient httpClient, IJSRuntime JS, NavigationManager Navigation, IFileSaver fileSaver)
        {
            _JS = JS;
            _Navigation = Navigation;
            _fileSaver = fileSaver;
            _httpClient = httpClient;  
        }

        public CultureInfo Culture
        {
            get
            {
                return CultureInfo.CurrentCulture;
            }
            set
            {
                // When the culture changes, it becomes the default for threads that have not set
                // their own culture. Its name is stored under the "blazorCulture" preference, and
                // the current page is reloaded with forceLoad so it renders again under the new
                // culture.
                if (CultureInfo.CurrentCulture != value)
                {
                    CultureInfo.DefaultThreadCurrentCulture = value;
                    CultureInfo.DefaultThreadCurrentUICulture = value;
                    Microsoft.Maui.Storage.Preferences.Set("blazorCulture", value.Name);
                _Navigation.NavigateTo(_Navigation.Uri, forceLoad: true);
                }
            }
        }

        private List<Action> onlineStatusChangedDelegates = new List<Action>();

        private event Action? OnlineStatusChangedReal;
        /// <summary>
        /// Each handler added here goes both to the private event and to the list, and removal
        /// takes one occurrence out of both. Raising happens only through the private event.
        /// </summary>
        public event Action? OnlineStatusChanged
        {
            add
            {
                OnlineStatusChangedReal += value;
                onlineStatusChangedDelegates.Add(value);
            }
            remove
            {
                OnlineStatusChangedReal -= value;
                onlineStatusChangedDelegates.Remove(value);
            }
        }
    /// <summary>
    /// An enabled offline variant always wins. Otherwise only full Internet access counts as
    /// online, so Local or ConstrainedInternet access returns false.
    /// </summary>
    public bool IsOnline()
        {
        if (UseOfflineVariant) return false;
        return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }

        /// <summary>
        /// Always true here, because the intent chooser in OpenOtherMapApps lets the system offer
        /// whatever map apps are installed.
        /// </summary>
        public bool IsOtherMapAppsAvailable()
        {
            return true;
        }
        public void OpenOtherMapApps(double latitude,
        double longitude,
        string title)
        {
            // Invariant "G" formatting keeps '.' as the decimal separator under any Culture: 52.5
            // stays "52.5" rather than "52,5", which would corrupt the comma-separated geo URI.
            string lat = latitude.ToString("G",CultureInfo.InvariantCulture);
            string lon = longitude.ToString("G", CultureInfo.InvariantCulture);

            // The q part places a labelled pin at the same coordinates; the title is escaped.
            var geoUri = Android.Net.Uri.Parse($"geo:{lat},{lon}?q={lat},{lon}({Uri.EscapeDataString(title ?? "")})");
            var intent = Intent.CreateChooser(new Intent(Intent.ActionView, geoUri), "Choose a map app");
            // NewTask is required because the activity is started from the application context
            // rather than from an Activity.
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// The caller keeps ownership of the stream, and it is not disposed here. The token source
        /// is never cancelled, so saving and the toast run to completion. The toast shows the saved
        /// path on success, or the exception message on failure.
        /// </summary>
        public async Task SaveFileAsync(string fileName, Stream stream)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            FileSaverResult result = await _fileSaver.SaveAsync(fileName, stream, cancellationTokenSource.Token);
            if (result.IsSuccessful)
            {
                await Toast.Make(string.Format(ClientMauiResources.DocumentSaved, result.FilePath), CommunityToolkit.Maui.Core.ToastDuration.Long, 14).Show(cancellationTokenSource.Token);
            }
            else
            {
                await Toast.Make(string.Format(ClientMauiResources.DocumentNotSaved, result.Exception.Message), CommunityToolkit.Maui.Core.ToastDuration.Long, 14).Show(cancellationTokenSource.Token);
            }
        }

        public async Task SaveFileAsync(string fileName, byte[] fileBytes)
        {
            // Wraps the bytes so they follow the same save-and-toast path, disposing the stream
            // once the toast is shown.
            using (MemoryStream memoryStream = new MemoryStream(fileBytes))
            {
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                FileSaverResult result = await _fileSaver.SaveAsync(fileName, memoryStream, cancellationTokenSource.Token);
                if (result.IsSuccessful)
                {
                    await Toast.Make(string.Format(ClientMauiResources.DocumentSaved, result.FilePath), CommunityToolkit.Maui.Core.ToastDuration.Long, 14).Show(cancellationTokenSource.Token);
                }
                else
                {
                    await Toast.Make(string.Format(ClientMauiResources.DocumentNotSaved, result.Exception.Message), CommunityToolkit.Maui.Core.ToastDuration.Long, 14).Show(cancellationTokenSource.Token);
                }
            }
        }

        public bool IsStandAloneApp()
        {
            return true;
        }

    /// <summary>
    /// Returns null when the request throws HttpRequestException, when the status is not a success,
    /// or when the body is not a plain integer. For example, a body of "3" parses, but a
    /// JSON-quoted "\"3\"" gives null. The relative path relies on the HttpClient having a
    /// BaseAddress.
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
            return null;
        }
        // If the service is not running do nothing
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        // Get the requested API version from the service
        Int32 requestedApiVersion;
        if (Int32.TryParse(await response.Content.ReadAsStringAsync(), out requestedApiVersion))
        {
            return VersionManager.CheckVersion(requestedApiVersion);
        }
        else
        {
            return null;
        }
    }

    public bool IsFullScreenEnable()
    {
        return false;
    }
}
