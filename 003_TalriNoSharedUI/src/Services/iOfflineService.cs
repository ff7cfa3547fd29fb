/*
 * Declares local storage of trips with their documents and checklists, plus the user setting;
 * lookups may return null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalriNo.Shared.Models;
using TalriNo.Shared.OfflineModels;

namespace TalriNo.SharedUI.Services;

public interface iOfflineService
{
    bool IsOfflineServiceAvailable();
    Task<List<OfflineTrip>?> GetOfflineTripsAsync();
    Task<OfflineTrip?> GetOfflineTripAsync(int id);
    Task<OfflineTrip?> GetOfflineTripByGuidAsync(string guid);
    Task<int> SaveTripAsync(Trip trip, List<byte[]> documents, List<CheckList> checkLists);
    Task<UserSetting?> GetUserSettingAsync();
    Task<int> SaveUserSettingAsync(UserSetting userSetting);
    Task<int> DeleteOfflineTripAsync(OfflineTrip offlineTrip);
    Task<OfflineDocument?> GetOfflineDocumentByGuidAsync(string guid);
    Task<OfflineCheckList?> GetOfflineCheckListByServerIdAsync(int serverId);
    Task<List<OfflineCheckList>?> GetOfflineCheckListsByTripGuidAsync(string guid);
}

public enum ZoomType
{
    /// <summary>
    /// Numbering starts at 1, so default(ZoomType) is 0 and matches no named member.
    /// </summary>
    Trip = 1,
    Day = 2,
    Poi = 3
}

public enum enmTripTabIndex
{
    /// <summary>
    /// Members get implicit values 0 to 3 in declaration order, so reordering changes their
    /// numbers.
    /// </summary>
    Overview,
    Itinerary,
    PoisWithoutDay,
    Other,
}
