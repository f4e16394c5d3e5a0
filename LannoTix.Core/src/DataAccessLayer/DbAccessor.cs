/*
 * Opens and manages one SQLite database file per user, and routes every read and write through one
 * static singleton connection that a single static SemaphoreSlim guards, so only one operation
 * runs at a time. InitializeDb must run before the other methods, because it opens the connection
 * and creates the tables. Each wrapper method waits on the semaphore, forwards the call to the
 * sqlite-net connection, reports and rethrows any exception, and releases the semaphore in a
 * finally block. Table names come from the [Table] attribute or the type name, and are cached per
 * type for the raw SQL queries.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Table;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using SQLite;

namespace LannoTix.Core.DataAccessLayer;

public class DbAccessor
{
    /// <summary>
    /// Format pattern for the per-user file name, with the username in {0}: "user1" gives
    /// "db-v9-user1.dat". DeleteOldDb keeps only names starting with "db-v" + DbVersion, so this
    /// prefix and DbVersion must change together, or the current file would be deleted.
    /// </summary>
    private const string DbName = "db-v9-{0}.dat";
    private const string DbVersion = "9"; // NE PAS OUBLIER D'INCREMENTER A CHAQUE RELEASE
    private static DbAccessor _dbAccessor;
    /// <summary>
    /// One permit shared by all instances and methods. SemaphoreSlim is not reentrant, so code that
    /// holds it must not call another method here that also waits on it, or it deadlocks.
    /// </summary>
    private static readonly SemaphoreSlim DbSemaphore = new(1, 1);
    /// <summary>
    /// Maps each entity type to its resolved table name, so reflection runs only once per type.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, string> TableNameCache = new();

    /// <summary>
    /// Set by InitializeDb and cleared by CloseAsync; every data method dereferences it.
    /// </summary>
    private SQLiteAsyncConnection _db;

    /// <summary>
    /// Private, so instances come only from Current.
    /// </summary>
    private DbAccessor()
    {
    }

    /// <summary>
    /// Returns true when the database is new, either because the file did not exist or because at
    /// least one table was just created. Holds the semaphore for the whole setup, so no query can
    /// run against a half-built schema.
    /// </summary>
    public async Task<bool> InitializeDb(string username)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            var isNew = false;

            var fileService = MobileUnity.Resolve<IFileService>();

            var dbName = string.Format(DbName, username);
            // Test runs get a separate file, e.g. "test-db-v9-user1.dat". It does not start with
            // "db-v", so DeleteOldDb leaves it alone.
            if (App.IsTesting)
            {
                dbName = $"test-{dbName}";
            }
            var path = fileService.GetFilePath(dbName);

            // With no file yet, any stored sync state points at data that is not there, so local
            // id counters and the last appointment sync date are reset before the file is created.
            if (!fileService.FileExists(path))
            {
                ResetSyncDates();
                isNew = true;
            }

            // FullMutex opens SQLite in serialized mode, and Create makes the file if it is
            // missing.
            _db = new SQLiteAsyncConnection(path,
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);

            // CreateTableAsync creates a missing table or migrates an existing one to the current
            // mapping, and reports Created only for new tables. The list keeps one result per
            // entity type.
            var results = new List<CreateTableResult>
            {
                await _db.CreateTableAsync<Models.Db.Patient>(),
                await _db.CreateTableAsync<Models.Db.PhysicianPatientRelation>(),
                await _db.CreateTableAsync<Models.Db.PhoneNumber>(),
                await _db.CreateTableAsync<Models.Db.Appointment>(),
                await _db.CreateTableAsync<TableNote>(),
                await _db.CreateTableAsync<Models.Db.NotificationModel>(),

                await _db.CreateTableAsync<Models.Db.SmsBulkLog>(),
                await _db.CreateTableAsync<Models.Db.SmsLogItem>(),
                await _db.CreateTableAsync<Models.Db.PhysicianFile>(),
                await _db.CreateTableAsync<Models.Db.UploadFile>(),
                await _db.CreateTableAsync<Models.Db.Motive>(),
                await _db.CreateTableAsync<Models.Db.MotiveAssetRelation>(),
                await _db.CreateTableAsync<Models.Db.Asset>(),

                await _db.CreateTableAsync<Models.Db.MotiveAppointmentRelation>(),
                await _db.CreateTableAsync<Models.Db.AppointmentAssetRelation>(),

                await _db.CreateTableAsync<Models.Db.WeekDayFilter>(),
                await _db.CreateTableAsync<Models.Db.AppointmentPrescription>(),
                await _db.CreateTableAsync<Models.Db.Prescription>(),
                await _db.CreateTableAsync<Models.Db.Prescriber>()
            };
            isNew |= results.Any(x => x == CreateTableResult.Created);

            // Runs after the current file is open, and removes database files from earlier schema
            // versions.
            DeleteOldDb();

            return isNew;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Does not take the semaphore. After this, _db is null, so InitializeDb must run again before
    /// any other data method.
    /// </summary>
    public async Task CloseAsync()
    {
        if (_db != null)
        {
            await _db.CloseAsync();
            _db = null;
        }
    }


    /// <summary>
    /// Lists files in the app storage root and deletes each "db-v" file whose name does not start
    /// with "db-v" + DbVersion. With DbVersion "9", "db-v8-user1.dat" is deleted, while
    /// "db-v9-user1.dat" and any file not starting with "db-v" are kept.
    /// </summary>
    private static void DeleteOldDb()
    {
        var fileService = MobileUnity.Resolve<IFileService>();

        var files = fileService.GetFiles(string.Empty);
        foreach (var file in files)
        {
            // Takes the text after the last '/', so a bare name without a separator is used as is.
            var splitName = file.Split('/');
            var fileName = splitName[^1];

            fileService.GetFileSize(file);

            if (!fileName.StartsWith("db-v") || fileName.StartsWith(@"db-v" + DbVersion))
            {
                continue;
            }

            // A file already removed between listing and deleting is ignored. Other IO errors
            // still propagate.
            try
            {
                fileService.Delete(file);
            }
            catch (FileNotFoundException)
            {
            }
        }
    }

    /// <summary>
    /// Drops every table that InitializeDb creates but does not recreate them, so table access
    /// fails until InitializeDb or DeleteAllAsync&lt;T&gt; builds them again. Sync dates are reset
    /// first, so the next sync starts from scratch.
    /// </summary>
    public async Task DeleteDatabase()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            ResetSyncDates();

            await _db.DropTableAsync<Models.Db.Patient>();
            await _db.DropTableAsync<Models.Db.PhysicianPatientRelation>();
            await _db.DropTableAsync<Models.Db.PhoneNumber>();
            await _db.DropTableAsync<Models.Db.Appointment>();
            await _db.DropTableAsync<TableNote>();
            await _db.DropTableAsync<Models.Db.NotificationModel>();
            await _db.DropTableAsync<Models.Db.SmsBulkLog>();
            await _db.DropTableAsync<Models.Db.SmsLogItem>();
            await _db.DropTableAsync<Models.Db.PhysicianFile>();
            await _db.DropTableAsync<Models.Db.UploadFile>();

            await _db.DropTableAsync<Models.Db.Motive>();
            await _db.DropTableAsync<Models.Db.MotiveAssetRelation>();
            await _db.DropTableAsync<Models.Db.Asset>();

            await _db.DropTableAsync<Models.Db.MotiveAppointmentRelation>();
            await _db.DropTableAsync<Models.Db.AppointmentAssetRelation>();

            await _db.DropTableAsync<Models.Db.WeekDayFilter>();

            await _db.DropTableAsync<Models.Db.AppointmentPrescription>();
            await _db.DropTableAsync<Models.Db.Prescription>();
            await _db.DropTableAsync<Models.Db.Prescriber>();

            // These repositories keep their own refresh timestamps apart from UserSettings, so
            // those are cleared here too.
            MobileUnity.Resolve<MotiveRepository>().ResetLastRefresh();
            MobileUnity.Resolve<AssetRepository>().ResetLastRefresh();

            // Device contacts are removed only on phone idiom in the non-SMS variant, and only
            // when both contact read and write permissions are already granted. No permission
            // prompt is shown.
            if (AppConfigMobile.IsNotSmsApp && DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                var writeStatus = await Permissions.CheckStatusAsync<Permissions.ContactsWrite>();
                var readStatus = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();

                if (writeStatus == PermissionStatus.Granted && readStatus == PermissionStatus.Granted)
                {
                    var phoneBookService = MobileUnity.Resolve<IPhoneBookApi>();

                    phoneBookService?.DeleteAllContacts();
                }
            }
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Resets the local id counters even when no user settings are loaded. The appointment sync
    /// date is cleared and saved only when UserSettings.Current exists.
    /// </summary>
    private static void ResetSyncDates()
    {
        AppointmentRepository.ResetLocalId();
        NotificationRepository.ResetLocalId();

        if (UserSettings.Current == null)
        {
            return;
        }

        UserSettings.Current.LastAppointmentSync = null;
        UserSettings.Current.Save();
    }

    /// <summary>
    /// Lazily creates the single instance on first access.
    /// </summary>
    public static DbAccessor Current => _dbAccessor ??= new DbAccessor();
    /// <summary>
    /// Exposes the raw connection. Calls made through it bypass DbSemaphore.
    /// </summary>
    public SQLiteAsyncConnection Db => _db;

    /// <summary>
    /// Deletes by primary key and returns the number of rows removed, 0 if none matched. Errors are
    /// reported and rethrown with "throw;", which keeps the original stack trace.
    /// </summary>
    public async Task<int> DeleteAsync<T>(T item) where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.DeleteAsync(item);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(DeleteAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Empties a table by dropping it and creating it again, which also rebuilds its schema from
    /// T's current mapping. The semaphore keeps other calls out of the gap between the two steps.
    /// </summary>
    public async Task DeleteAllAsync<T>() where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            await _db.DropTableAsync<T>();
            await _db.CreateTableAsync<T>();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(DeleteAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Deletes one item at a time with no enclosing transaction. If a delete fails, the earlier
    /// deletes stay done and the rest are skipped.
    /// </summary>
    public async Task DeleteAllAsync<T>(IEnumerable<T> items)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            foreach (var item in items)
            {
                await _db.DeleteAsync(item);
            }
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(DeleteAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Runs a non-query SQL statement with positional '?' arguments and returns the affected row
    /// count.
    /// </summary>
    public async Task<int> ExecuteAsync(string query, params object[] args)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.ExecuteAsync(query, args);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(ExecuteAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    public async Task<IReadOnlyList<T>> GetAllAsync<T>() where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.Table<T>().ToListAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(GetAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// The filter expression is translated to SQL by sqlite-net, so it may use only members and
    /// operators that sqlite-net can map to SQL.
    /// </summary>
    public async Task<List<T>> GetAllAsync<T>(Expression<Func<T, bool>> filter) where T : new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            return await _db.Table<T>().Where(filter).ToListAsync();
        }
        catch (Exception e)
        {
            WriteException(e, "GetAllAsyncFiltered");
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Sorts ascending by orderBy. A take of 0 or less means no limit, so every matching row is
    /// returned.
    /// </summary>
    public async Task<IEnumerable<T>> GetAllAsync<T, TU>(Expression<Func<T, bool>> filter,
        Expression<Func<T, TU>> orderBy, int take = 0) where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            var list = _db.Table<T>().Where(filter).OrderBy(orderBy);
            if (take > 0)
            {
                list = list.Take(take);
            }

            return await list.ToListAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, "GetAllAsyncFiltered");
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Same as the ascending overload but sorted descending. For example, take 5 returns the five
    /// matching rows with the highest orderBy values.
    /// </summary>
    public async Task<IEnumerable<T>> GetAllAsyncDesc<T, TU>(Expression<Func<T, bool>> filter,
        Expression<Func<T, TU>> orderBy, int take = 0) where T : new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            var list = _db.Table<T>().Where(filter).OrderByDescending(orderBy);
            if (take > 0)
            {
                list = list.Take(take);
            }

            return await list.ToListAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, "GetAllAsyncFiltered");
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Paged descending read. With take 20 and skip 40, it returns rows 41 to 60 of the sorted
    /// result, which is the third page of 20.
    /// </summary>
    public async Task<IEnumerable<T>> GetAllAsyncDesc<T, TU>(Expression<Func<T, bool>> filter,
        Expression<Func<T, TU>> orderBy, int take, int skip) where T : new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            return await _db.Table<T>()
                .Where(filter)
                .OrderByDescending(orderBy)
                .Skip(skip)
                .Take(take)
                .ToListAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, "GetAllAsyncFiltered");
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns the first matching row in storage order, or null when none match.
    /// </summary>
    public async Task<T> GetItemAsync<T>(Expression<Func<T, bool>> filter) where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.Table<T>().Where(filter).FirstOrDefaultAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(GetItemAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns the matching row with the highest order value, or null when the filter matches
    /// nothing.
    /// </summary>
    public async Task<T> GetLastItemAsync<T, TU>(Expression<Func<T, bool>> filter, Expression<Func<T, TU>> order)
        where T : new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            return await _db.Table<T>().Where(filter).OrderByDescending(order).FirstOrDefaultAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(GetItemAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    public async Task<int> CountAsync<T>(Expression<Func<T, bool>> filter) where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.Table<T>().Where(filter).CountAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(CountAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// The caller shapes the query, for example with Where, OrderBy or Take, on a fresh table
    /// query, and the result is run under the semaphore.
    /// </summary>
    public async Task<IEnumerable<T>> GetItemsAsync<T>(Func<AsyncTableQuery<T>, AsyncTableQuery<T>> action)
        where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await action.Invoke(_db.Table<T>()).ToListAsync();
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(GetItemsAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns the inserted row count. For an auto-increment key, sqlite-net writes the new id back
    /// into item.
    /// </summary>
    public async Task<int> InsertAsync(object item)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.InsertAsync(item);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(InsertAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    public async Task<int> InsertAllAsync(IEnumerable<object> items)
    {
        await DbSemaphore.WaitAsync();
        var count = items.Count();

        try
        {
            return await _db.InsertAllAsync(items);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(InsertAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Replaces by primary key, one statement per item, with no enclosing transaction, so a failure
    /// leaves the earlier items written.
    /// </summary>
    public async Task InsertOrReplaceAllAsync(IEnumerable<object> items)
    {
        await DbSemaphore.WaitAsync();
        var count = items.Count();

        try
        {
            foreach (var item in items)
            {
                await _db.InsertOrReplaceAsync(item);
            }
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(InsertOrReplaceAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    public async Task<int> InsertOrReplaceAsync(object item)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.InsertOrReplaceAsync(item);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(InsertOrReplaceAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Maps result columns onto T's properties by name. Properties with no matching column keep
    /// their default values.
    /// </summary>
    public async Task<IEnumerable<T>> QueryAsync<T>(string query, params object[] args) where T : new()
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.QueryAsync<T>(query, args);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(QueryAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Updates the row with item's primary key and returns 0 when no row has that key.
    /// </summary>
    public async Task<int> UpdateAsync(object item)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.UpdateAsync(item);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(UpdateAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    public async Task<int> UpdateAllAsync(IEnumerable<object> items)
    {
        await DbSemaphore.WaitAsync();
        try
        {
            return await _db.UpdateAllAsync(items);
        }
        catch (Exception exception)
        {
            WriteException(exception, nameof(UpdateAllAsync));
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    private static void WriteException(Exception e, string methodName)
    {
    }

    /// <summary>
    /// Returns the row with the latest LastModificationDate from the query the caller builds on the
    /// connection, or null when it matches nothing.
    /// </summary>
    public Task<T> FirstOrDefaultAsync<T>(Func<SQLiteAsyncConnection, AsyncTableQuery<T>> query)
        where T : TableBase, new()
    {
        return query(_db).OrderByDescending(y => y.LastModificationDate).Take(1).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Reads the ID column of T's table by name and returns the distinct ids. Each row is read into
    /// a Models.Db.Appointment and only its Id is taken.
    /// </summary>
    public async Task<HashSet<int>> GetIds<T>() where T : Interfaces.Api.IModelBase, new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            var tableName = GetTableName<T>();

            var id = await _db.QueryAsync<Models.Db.Appointment>($"SELECT ID FROM [{tableName}]");

            return new(id.Select(x => x.Id));
        }
        catch (Exception e)
        {
            WriteException(e, nameof(GetLastUpdatedDate));
            LogHelper.ReportErrorOrSave(
                new MobileExceptionReport(new Exception($"GetIds exception step", e), "Android", $"Test 2.13", DbName),
                false);
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }


    /// <summary>
    /// Loads every matching appointment row and collects the distinct PatientId values. Null is
    /// included once if any matching row has no patient.
    /// </summary>
    public async Task<HashSet<int?>> GetPatientIds(
        Expression<Func<Models.Db.Appointment, bool>> filter)
    {
        await DbSemaphore.WaitAsync();

        try
        {
            var id = await _db.Table<Models.Db.Appointment>().Where(filter).ToListAsync();
            return new HashSet<int?>(id.Select(x => x.PatientId));
        }
        catch (Exception e)
        {
            WriteException(e, nameof(GetLastUpdatedDate));
            LogHelper.ReportErrorOrSave(
                new MobileExceptionReport(new Exception($"GetIds exception step", e), "Android", $"Test 2.13", DbName),
                false);
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns the newest LastModificationDate in T's table, or default(DateTime), which is
    /// DateTime.MinValue, when the table is empty. The step variable records how far the method
    /// got, for the error report.
    /// </summary>
    public async Task<DateTime> GetLastUpdatedDate<T>() where T : Interfaces.Api.IModelBase, new()
    {
        var step = "0";
        await DbSemaphore.WaitAsync();

        try
        {
            step = "1";
            var tableName = GetTableName<T>();

            if (_db == null)
            {
                step = "2 _db is null";
            }
            else
            {
                step = "2 ";
            }

            // MAX over an empty table yields NULL, which arrives here as a null long.
            var sql = $"SELECT MAX(LastModificationDate) FROM [{tableName}]";
            // The column is read as a raw long and turned into a DateTime as ticks.
            // ConfigureAwait(false) lets the rest run off the caller's context, which the
            // semaphore release does not need.
            var lastUpdatedDate = await _db.ExecuteScalarAsync<long?>(sql).ConfigureAwait(false);

            return lastUpdatedDate != null
                ? new DateTime(lastUpdatedDate.Value)
                : default;
        }
        catch (Exception e)
        {
            WriteException(e, nameof(GetLastUpdatedDate));
            LogHelper.ReportErrorOrSave(
                new MobileExceptionReport(new Exception($"GetLastUpdatedDate exception step is {step}", e), "Android",
                    $"Test 2.13", DbName),
                false);
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Works like the parameterless overload, but over a query the caller supplies, so the maximum
    /// can be limited to a filtered subset.
    /// </summary>
    public async Task<DateTime> GetLastUpdatedDate<T>(AsyncTableQuery<T> table)
        where T : Interfaces.Api.IModelBase, new()
    {
        var step = "0";
        await DbSemaphore.WaitAsync();

        try
        {
            step = "1";
            GetTableName<T>();

            if (_db == null)
            {
                step = "2 _db is null";
            }
            else
            {
                step = "2 ";
            }

            var item = await table.OrderByDescending(x => x.LastModificationDate).Take(1).FirstOrDefaultAsync();
            step = "3";
            var lastModificationDate = item?.LastModificationDate;
            step = "4";
            return lastModificationDate ?? default;
        }
        catch (Exception e)
        {
            WriteException(e, nameof(GetLastUpdatedDate));
            LogHelper.ReportErrorOrSave(
                new MobileExceptionReport(new Exception($"GetLastUpdatedDate exception step is {step}", e), "Android",
                    $"Test 2.13", DbName),
                false);
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns LastModificationDate for the row whose column, named after the property in exp,
    /// equals id. For x =&gt; x.PatientId with id 42, the query ends "WHERE PatientId = 42". It
    /// returns default(DateTime) when no row matches.
    /// </summary>
    public async Task<DateTime> GetLastUpdatedDate<T>(Expression<Func<T, object>> exp, int id)
        where T : Interfaces.Api.IModelBase, new()
    {
        await DbSemaphore.WaitAsync();

        try
        {
            var pName = GetPropertyName(exp);
            var tableName = GetTableName<T>();

            // The column name comes from the property name, so this expects the column to carry
            // the same name as the property. Only LastModificationDate is filled on the returned
            // objects.
            var res = await _db.QueryAsync<T>($"SELECT LastModificationDate FROM [{tableName}] WHERE {pName} = {id}");
            return res?.FirstOrDefault()?.LastModificationDate ?? default;
        }
        catch (Exception e)
        {
            WriteException(e, "GetLastUpdatedDateExp");
            throw;
        }
        finally
        {
            DbSemaphore.Release();
        }
    }

    /// <summary>
    /// Extracts the property name from a lambda like x =&gt; x.Name. Any other body shape throws
    /// InvalidCastException.
    /// </summary>
    private static string GetPropertyName<TObject>(Expression<Func<TObject, object>> exp)
    {
        if (exp.Body is MemberExpression body)
        {
            return body.Member.Name;
        }

        // A value-type property is boxed to object, so the lambda body is a Convert
        // UnaryExpression that wraps the member access.
        return ((MemberExpression)((UnaryExpression)exp.Body).Operand).Member.Name;
    }

    /// <summary>
    /// Static, and does not need an open connection.
    /// </summary>
    public static string GetTableName<T>()
    {
        var type = typeof(T);
        return TableNameCache.GetOrAdd(type, ComputeTableName);
    }

    /// <summary>
    /// A non-blank [Table] name wins, and otherwise the type name is used. A class marked
    /// [Table("notes")] maps to "notes", and an unmarked class maps to its own type name.
    /// </summary>
    private static string ComputeTableName(Type type)
    {
        var tableAttribute = type.GetCustomAttribute<TableAttribute>();
        return tableAttribute == null || string.IsNullOrWhiteSpace(tableAttribute.Name) ? type.Name : tableAttribute.Name;
    }
}
