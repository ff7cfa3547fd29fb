/*
 * Keeps the signed-in user's settings (last trip, map layer, trip-list filter) in a lazily loaded
 * in-memory copy, backed by the server and, when available, by offline storage. Each getter and
 * setter loads the copy on first use through GetUserSetting; setters change one field and, only
 * when it differs, push the whole record through UpdateUserSetting. The last list page is kept in
 * memory only and is never loaded or saved. ResetUserSetting drops the cache so the next call
 * reloads.
 */
using TalriNo.Shared;
using TalriNo.Shared.Models;
using TalriNo.Shared.DTOs;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;

namespace TalriNo.SharedUI.Services;

public class UserSettingService : IUserSettingService
{
    private iTalriNoService TalriNoService { get; set; }
    private iClientService ClientService { get; set; }
    private iOfflineService OfflineService { get; set; }
    private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    /// <summary>
    /// Overwritten by each authentication-state read; holds the principal from the latest load or
    /// IsUserLogin call.
    /// </summary>
    private ClaimsPrincipal user;

    /// <summary>
    /// Null until loaded, after ResetUserSetting, or when loading found no signed-in user or no
    /// source; while null, each getter and setter retries the load.
    /// </summary>
    private UserSetting? _userSetting;
    private int? _lastListPage;

    public UserSettingService(
        iTalriNoService talriNoService,
        AuthenticationStateProvider authenticationStateProvider,
        iClientService clientService,
        iOfflineService offlineService)
    {
        TalriNoService = talriNoService;
        AuthenticationStateProvider = authenticationStateProvider;
        ClientService = clientService;
        OfflineService = offlineService;
    }

    /// <summary>
    /// Leaves _userSetting unchanged when the user is not authenticated. Online, the server copy
    /// wins and is mirrored to offline storage when available; offline, the stored copy is used,
    /// and with no offline store the cache stays null.
    /// </summary>
    private async Task GetUserSetting()
    {        
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        user = authState.User;
        if ((user.Identity != null) && (user.Identity.IsAuthenticated))
        {
            if (ClientService.IsOnline())
            {
                _userSetting = await TalriNoService.UserSettingGetAsync();
                // save the user setting to the local storage
                if (OfflineService.IsOfflineServiceAvailable())
                {
                    // The server result is passed on as returned, with a null-forgiving operator.
                    await OfflineService.SaveUserSettingAsync(_userSetting!);
                }                
            }
            else
            {
                if (OfflineService.IsOfflineServiceAvailable())
                {
                    _userSetting = await OfflineService.GetUserSettingAsync();
                }
                    
            }
        }
    }

    /// <summary>
    /// The local copy is saved before the server call, so a change made offline still persists
    /// locally when offline storage exists; the server is contacted only when online.
    /// </summary>
    private async Task UpdateUserSetting()
    {
        if(_userSetting != null)
        {
            if(OfflineService.IsOfflineServiceAvailable())
            {
                await OfflineService.SaveUserSettingAsync(_userSetting!);                
            }
            if (ClientService.IsOnline())
            {
                
                // ConcurrencyCheck is sent back together with the editable fields.
                UserSettingUpdateDto userSettingUpdateDto = new UserSettingUpdateDto
                {
                    ConcurrencyCheck = _userSetting.ConcurrencyCheck,
                    LastMap = _userSetting.LastMap,
                    LastTrip = _userSetting.LastTrip,
                    LastDay = _userSetting.LastDay,
                    LastOnlineTripListFilter = _userSetting.LastOnlineTripListFilter               
                    
                };
                SaveResultWithValidation<UserSetting>? result = await TalriNoService.UserSettingUpdateAsync(userSettingUpdateDto);
                // On a non-null result the cache takes the server's returned record, picking up
                // any values it changed; a null result keeps the local edit in the cache.
                if ((result != null) && (result.Object != null))
                {
                    _userSetting = result.Object;
                }
            }
        }
    }
    
    public async Task<string?> GetLastTripGuid()
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }
        
        if (_userSetting == null)
        {
            return null;
        }
        else
        {
            return _userSetting.LastTrip;
        }
    }

    public async Task SetLastTripGuid(string? lastTripGuid)
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }

        if (_userSetting != null)
        {
            // An unchanged value skips the save, so repeated calls with the same guid make no
            // server or storage writes.
            if (_userSetting.LastTrip != lastTripGuid)
            {
                _userSetting.LastTrip = lastTripGuid;
                await UpdateUserSetting();
            }
        }
    }

    public async Task<OnlineTripListFilter> GetLastOnlineTripListFilter()
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }

        if (_userSetting == null)
        {
            return new OnlineTripListFilter();
        }
        else
        {
            OnlineTripListFilter filter = new OnlineTripListFilter();
            // A null or empty stored string yields a default filter; otherwise the filter fills
            // itself from the stored JSON.
            if (!String.IsNullOrEmpty(_userSetting.LastOnlineTripListFilter))
            {
                filter.FromJson(_userSetting.LastOnlineTripListFilter);
            }
            return filter;
        }
    }

    public async Task SetLastOnlineTripListFilter(OnlineTripListFilter lastOnlineTripListFilter)
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }

        if (_userSetting != null)
        {
            // Compared as serialized text, so a filter whose JSON matches the stored string
            // triggers no update.
            string filterData = lastOnlineTripListFilter.ToJson();
            if (_userSetting.LastOnlineTripListFilter != filterData)
            {
                _userSetting.LastOnlineTripListFilter = filterData;
                await UpdateUserSetting();                
            }
        }
    }

    public async Task<int?> GetLastMapLayer()
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }

        if (_userSetting == null)
        {
            return null;
        }
        else
        {
            return _userSetting.LastMap;
        }
    }

    public async Task SetLastMapLayer(int? lastMapLayer)
    {
        if (_userSetting == null)
        {
            await GetUserSetting();
        }

        if (_userSetting != null)
        {
            if (_userSetting.LastMap != lastMapLayer)
            {
                _userSetting.LastMap = lastMapLayer;
                await UpdateUserSetting();
            }
        }
    }

    /// <summary>
    /// Memory-only value: not part of the stored UserSetting and lost when this service instance is
    /// discarded.
    /// </summary>
    public int? GetLastListPage()
    {
        return _lastListPage;
    }

    public void SetLastListPage(int? lastListPage)
    {
        _lastListPage = lastListPage;
    }

    /// <summary>
    /// Clears only the settings cache; _lastListPage is kept.
    /// </summary>
    public void ResetUserSetting()
    {
        _userSetting = null;
    }

    /// <summary>
    /// Reads the authentication state on each call instead of using the cache, and also updates the
    /// user field.
    /// </summary>
    public async Task<bool> IsUserLogin()
    {
        var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        user = authState.User;
        if ((user.Identity != null) && (user.Identity.IsAuthenticated))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
