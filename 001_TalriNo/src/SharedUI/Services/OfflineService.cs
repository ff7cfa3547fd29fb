/*
 * Keeps copies of trips on the device in SQLite so they can be opened without a connection. Every
 * public method first awaits Database(), which runs the table creation once and then hands out the
 * one shared connection. SaveTripAsync removes any earlier copy of the trip by its Guid, then
 * writes the trip row, its document bytes and its checklists in one transaction.
 * DeleteOfflineTripAsync removes the same three kinds of row: documents are tied to the trip by
 * its local Id, checklists by the trip's Guid.
 */
using SQLite;
using TalriNo.Shared.Models;
using TalriNo.Shared.OfflineModels;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// The phone app's offline store: trips saved for use without a connection, with their document
    /// bytes and checklists, and the user's setting, in a SQLite database under the user's
    /// application data (TalriNo/offline.db3) unless another path is given.
    /// </summary>
    public class OfflineService : iOfflineService, IDisposable
    {
        /// <summary>
        /// One async connection, opened in the constructor and shared by every call; Dispose closes
        /// it.
        /// </summary>
        private readonly SQLiteAsyncConnection _database;
        /// <summary>
        /// Holds the table-creation task; Lazy gives every caller the same task, so
        /// CreateTablesAsync runs at most once per instance.
        /// </summary>
        private readonly Lazy<Task> _tablesCreated;

        public OfflineService(string? databasePath = null)
        {
            // With no path given, SpecialFolderOption.Create makes the application data folder if
            // it is missing.
            databasePath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "TalriNo", "offline.db3");
            // GetFullPath turns a bare file name such as "offline.db3" into a path under the
            // current directory, so GetDirectoryName has a folder to create before the connection
            // opens.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(databasePath))!);
            _database = new SQLiteAsyncConnection(databasePath);
            _tablesCreated = new Lazy<Task>(() => _database.CreateTablesAsync<OfflineTrip, OfflineDocument, OfflineCheckList, OfflineUserSetting>());
        }

        /// <summary>
        /// The tables are created on first use, so a start that never touches the store opens nothing.
        /// </summary>
        private async Task<SQLiteAsyncConnection> Database()
        {
            // After the first call the task is already complete, so later awaits go straight on.
            await _tablesCreated.Value;
            return _database;
        }

        /// <summary>
        /// Always true, since this store lives on the device.
        /// </summary>
        public bool IsOfflineServiceAvailable() => true;

        /// <summary>
        /// Newest start date first.
        /// </summary>
        public async Task<List<OfflineTrip>?> GetOfflineTripsAsync() =>
            await (await Database()).Table<OfflineTrip>().OrderByDescending(t => t.DateOfStart).ToListAsync();

        /// <summary>
        /// Looks up by the local Id that Insert assigns in SaveTripAsync, not by a server Id.
        /// </summary>
        public async Task<OfflineTrip?> GetOfflineTripAsync(int id) =>
            await (await Database()).FindAsync<OfflineTrip>(id);

        /// <summary>
        /// First trip with a matching Guid, or null; SaveTripAsync uses it to find an earlier copy.
        /// </summary>
        public async Task<OfflineTrip?> GetOfflineTripByGuidAsync(string guid) =>
            await (await Database()).Table<OfflineTrip>().FirstOrDefaultAsync(t => t.Guid == guid);

        /// <summary>
        /// An earlier copy of the same trip is replaced. The documents' bytes come in the order of
        /// the trip's document binder. Returns the local Id of the saved trip.
        /// </summary>
        public async Task<int> SaveTripAsync(Trip trip, List<byte[]> documents, List<CheckList> checkLists)
        {
            // The old copy is deleted in its own transaction before the new one is written, so a
            // repeated save leaves one copy, not two.
            var previous = await GetOfflineTripByGuidAsync(trip.Guid);
            if (previous != null)
                await DeleteOfflineTripAsync(previous);

            // DateOnly start and end become midnight DateTimes; TripJson holds the whole trip as
            // JSON beside the separate columns.
            var offlineTrip = new OfflineTrip
            {
                Guid = trip.Guid,
                ConcurrencyCheck = trip.ConcurrencyCheck!,
                DateOfCopy = DateTime.Now,
                DateOfStart = trip.DateOfStart.ToDateTime(TimeOnly.MinValue),
                DateOfEnd = trip.DateOfEnd.ToDateTime(TimeOnly.MinValue),
                UserId = trip.ApplicationUserId,
                UserName = trip.User?.PublicUserName ?? "",
                Status = trip.Status,
                Name = trip.Name,
                Description = trip.Description,
                TripJson = trip.JsonString()
            };
            // Trip, documents and checklists go in together: if any insert throws, the transaction
            // rolls back and none of them remain.
            await (await Database()).RunInTransactionAsync(db =>
            {
                // Insert fills offlineTrip.Id, which the document rows below use as their link and
                // the method returns.
                db.Insert(offlineTrip);
                // A trip with no binder gives an empty list, so no document is stored.
                var binder = trip.DocumentBinder?.Documents.ToList() ?? new List<Document>();
                // Bytes and binder entries are paired by index, stopping at the shorter list: 3
                // byte arrays with a 2-document binder store 2 rows and drop the third array.
                for (int i = 0; i < documents.Count && i < binder.Count; i++)
                    db.Insert(new OfflineDocument { OfflineTripId = offlineTrip.Id, Guid = binder[i].FileGuid, Data = documents[i] });
                foreach (var checkList in checkLists)
                {
                    // Checklists are linked by TripGuid rather than the local Id, and they take
                    // the trip's DateOfCopy so both carry one copy time.
                    db.Insert(new OfflineCheckList
                    {
                        ServerId = checkList.Id,
                        ConcurrencyCheck = checkList.ConcurrencyCheck!,
                        DateOfCopy = offlineTrip.DateOfCopy,
                        UserId = checkList.ApplicationUserId,
                        UserName = checkList.User?.PublicUserName ?? "",
                        Name = checkList.Name,
                        Description = checkList.Description,
                        TripGuid = trip.Guid,
                        CheckListJson = checkList.JsonString(),
                        Order = checkList.Order
                    });
                }
            });
            // Set by the Insert inside the transaction, which has finished by now.
            return offlineTrip.Id;
        }

        /// <summary>
        /// The device keeps one setting, that of the user who saved last.
        /// </summary>
        public async Task<UserSetting?> GetUserSettingAsync()
        {
            // Takes any single row; SaveUserSettingAsync keeps at most one.
            var setting = await (await Database()).Table<OfflineUserSetting>().FirstOrDefaultAsync();
            return setting == null ? null : new UserSetting
            {
                ApplicationUserId = setting.ApplicationUserId,
                LastMap = setting.LastMap,
                LastTrip = setting.LastTrip,
                LastDay = setting.LastDay
            };
        }

        public async Task<int> SaveUserSettingAsync(UserSetting userSetting)
        {
            int saved = 0;
            await (await Database()).RunInTransactionAsync(db =>
            {
                // Clearing the table first keeps a single setting; inside the transaction, a
                // failed insert leaves the old setting in place.
                db.DeleteAll<OfflineUserSetting>();
                // Insert returns the number of rows added, 1 on success, captured from inside the
                // lambda.
                saved = db.Insert(new OfflineUserSetting
                {
                    ApplicationUserId = userSetting.ApplicationUserId,
                    LastMap = userSetting.LastMap,
                    LastTrip = userSetting.LastTrip!,
                    LastDay = userSetting.LastDay
                });
            });
            return saved;
        }

        /// <summary>
        /// The trip goes with its documents and checklists. Returns the number of trips deleted.
        /// </summary>
        public async Task<int> DeleteOfflineTripAsync(OfflineTrip offlineTrip)
        {
            int deleted = 0;
            // Documents by local trip Id, then checklists by Guid, then the trip row, all or
            // nothing.
            await (await Database()).RunInTransactionAsync(db =>
            {
                db.Table<OfflineDocument>().Delete(d => d.OfflineTripId == offlineTrip.Id);
                db.Table<OfflineCheckList>().Delete(c => c.TripGuid == offlineTrip.Guid);
                // Gives 0 if no trip row has that Id; the child deletes still run.
                deleted = db.Delete<OfflineTrip>(offlineTrip.Id);
            });
            return deleted;
        }

        /// <summary>
        /// The Guid is the binder's FileGuid from SaveTripAsync; the first match across all saved
        /// trips is returned.
        /// </summary>
        public async Task<OfflineDocument?> GetOfflineDocumentByGuidAsync(string guid) =>
            await (await Database()).Table<OfflineDocument>().FirstOrDefaultAsync(d => d.Guid == guid);

        /// <summary>
        /// ServerId is the checklist's Id as it came from the server.
        /// </summary>
        public async Task<OfflineCheckList?> GetOfflineCheckListByServerIdAsync(int serverId) =>
            await (await Database()).Table<OfflineCheckList>().FirstOrDefaultAsync(c => c.ServerId == serverId);

        /// <summary>
        /// In the checklists' own Order.
        /// </summary>
        public async Task<List<OfflineCheckList>?> GetOfflineCheckListsByTripGuidAsync(string guid) =>
            await (await Database()).Table<OfflineCheckList>().Where(c => c.TripGuid == guid).OrderBy(c => c.Order).ToListAsync();

        public void Dispose()
        {
            _database.CloseAsync().Wait();
        }
    }
}
