/*
 * Declares persisted last-used values (trip guid, map layer, online trip list filter, list page),
 * plus resetting them and a login check.
 */
using System.Threading.Tasks;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Services;

public interface IUserSettingService
{
    Task<string?> GetLastTripGuid();
    Task SetLastTripGuid(string? lastTripGuid);
    Task<int?> GetLastMapLayer();
    Task SetLastMapLayer(int? lastMapLayer);
    Task<OnlineTripListFilter> GetLastOnlineTripListFilter();
    Task SetLastOnlineTripListFilter(OnlineTripListFilter lastOnlineTripListFilter);
    /// <summary>
    /// Unlike the other values, the list page is read and written synchronously.
    /// </summary>
    int? GetLastListPage();
    void SetLastListPage(int? lastListPage);

    public void ResetUserSetting();

    public Task<bool> IsUserLogin();
}
