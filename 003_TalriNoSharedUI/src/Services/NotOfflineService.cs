/*
 * Implements iOfflineService with no storage behind it: the availability check reports false and
 * every data method throws NotImplementedException.
 */
using TalriNo.Shared.Models;
using TalriNo.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.Json;
using TalriNo.Shared.OfflineModels;


namespace TalriNo.SharedUI.Services;

/// <summary>
/// Stands in where offline storage is not available; callers must check IsOfflineServiceAvailable,
/// which always returns false, before calling anything else.
/// </summary>
public class NotOfflineService : iOfflineService
{
    public Task<int> DeleteOfflineTripAsync(OfflineTrip offlineTrip)
    {
        throw new NotImplementedException();
    }

    public Task<OfflineCheckList> GetOfflineCheckListByServerIdAsync(int serverId)
    {
        throw new NotImplementedException();
    }

    public Task<List<OfflineCheckList>> GetOfflineCheckListsByTripGuidAsync(string guid)
    {
        throw new NotImplementedException();
    }

    public Task<OfflineDocument> GetOfflineDocumentByGuidAsync(string guid)
    {
        throw new NotImplementedException();
    }

    public Task<OfflineTrip> GetOfflineTripAsync(int id)
    {
        throw new NotImplementedException();
    }

    public Task<OfflineTrip> GetOfflineTripByGuidAsync(string guid)
    {
        throw new NotImplementedException();
    }

    public Task<List<OfflineTrip>> GetOfflineTripsAsync()
    {
        throw new NotImplementedException();
    }

    public Task<UserSetting> GetUserSettingAsync()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// UserSettingService checks this before each offline read or write, so with this
    /// implementation settings come only from the server and nothing is stored locally.
    /// </summary>
    public bool IsOfflineServiceAvailable()
    {
        return false;
    }

    public Task<int> SaveOfflineTripAsync(OfflineTrip offlineTrip)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Both SaveTripAsync overloads throw, including the one that also takes checklists.
    /// </summary>
    public Task<int> SaveTripAsync(Trip trip, List<byte[]> documents)
    {
        throw new NotImplementedException();
    }

    public Task<int> SaveTripAsync(Trip trip, List<byte[]> documents, List<CheckList> checkLists)
    {
        throw new NotImplementedException();
    }

    public Task<int> SaveUserSettingAsync(UserSetting userSetting)
    {
        throw new NotImplementedException();
    }
}
