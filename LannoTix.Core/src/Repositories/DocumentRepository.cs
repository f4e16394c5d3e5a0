/*
 * Synchronizes physician documents from a web service into the local database and the device's
 * file storage, and answers queries on the stored documents. Refresh fetches changes since the
 * latest stored update date, stores each non-deleted record through Store, then removes the
 * deleted ones through Delete, all under a static semaphore shared by every instance. Store
 * decides whether an existing local copy, or the file of a matching succeeded upload, is kept for
 * the record or removed from disk. The query methods and UpdateFileInfo read and write the table
 * directly without taking the semaphore.
 */
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using Mobile.Core.Models.Enums;

namespace LannoTix.Core.Repositories
{
    public class DocumentRepository : IRepository
    {
        private static readonly SemaphoreSlim DocumentsSemaphore = new(1);
        private readonly IFileService _fileService;
        private readonly IDocumentWebService _documentWebService;
        private readonly IConnectivityService _connectivity;
        private readonly DbAccessor _db;

        public DocumentRepository(DbAccessor db, IFileService fileService,
            IDocumentWebService documentWebService, IConnectivityService connectivity)
        {
            _db = db;
            _fileService = fileService;
            _documentWebService = documentWebService;
            _connectivity = connectivity;
        }

        /// <summary>
        /// Returns the web service itself so callers can read its result state. When offline it
        /// returns without contacting the server.
        /// </summary>
        public async Task<IWebServiceBase> Refresh()
        {
            await DocumentsSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                    return _documentWebService;

                // keep this as a reference date so, when new changes are brought from the server,
                // all of them are from the same time
                var refDate = await _db.GetLastUpdatedDate<PhysicianFile>();

                var files = await _documentWebService.LastFrom(refDate);
                if (!_documentWebService.IsSuccess)
                    return _documentWebService;


                // Additions and updates are applied before deletions, and a record flagged as
                // deleted is never passed to Store.
                var toAdd = files.Where(x => !x.IsDeleted).ToList();
                var toDelete = files.Where(x => x.IsDeleted).ToList();

                foreach (var file in toAdd)
                {
                    await Store(file);
                }

                if (toDelete.Any())
                {
                    foreach (var file in toDelete)
                        await Delete(file);
                }

                return _documentWebService;
            }
            finally
            {
                DocumentsSemaphore.Release();
            }
        }

        /// <summary>
        /// The local copy is removed only when the stored row has a path and that file exists. The
        /// row delete is issued whether or not a stored row was found.
        /// </summary>
        private async Task Delete(PhysicianFile file)
        {
            var one = await _db.GetItemAsync<PhysicianFile>(x => x.Id == file.Id);
            if (one != null)
            {
                if (!string.IsNullOrEmpty(one.LocalPath) && _fileService.FileExists(one.LocalPath))
                    _fileService.Delete(one.LocalPath);
            }

            await _db.DeleteAsync(file);
        }

        private async Task Store(PhysicianFile file)
        {
            var one = await _db.GetItemAsync<PhysicianFile>(x => x.Id == file.Id);

            // Matches an upload whose RemoteId equals this document's Id and whose status is
            // Succeeded.
            var upload = await _db.GetItemAsync<UploadFile>(x => x.RemoteId == file.Id && x.UploadStatus == UploadStatus.Succeeded);

            if (one != null)
            {
                // An unchanged modification time means the local copy still matches, so its path
                // and size are carried onto the incoming record. Otherwise the old local file is
                // deleted and the row is saved with the incoming record's own LocalPath and
                // LocalSize.
                if (file.LastFileModification == one.LastFileModification)
                {
                    file.LocalPath = one.LocalPath;
                    file.LocalSize = one.LocalSize;
                }
                else
                {
                    if (!string.IsNullOrEmpty(one.LocalPath))
                        _fileService.Delete(one.LocalPath);
                }

                await _db.UpdateAsync(file);
            }
            else
            {
                // For a new record, the file of a succeeded upload is reused as the local copy
                // only when the server gives no modification time; otherwise that file is deleted.
                if (upload != null && _fileService.FileExists(upload.LocalPath))
                {
                    if (!file.LastFileModification.HasValue)
                    {
                        file.LocalPath = upload.LocalPath;
                        file.LocalSize = upload.LocalSize;
                    }
                    else
                    {
                        _fileService.Delete(upload.LocalPath);
                    }
                    // With RemoteId at -1, the lookup above no longer matches this upload, so it
                    // is used for at most one document.
                    upload.RemoteId = -1;
                    await _db.UpdateAsync(upload);
                }

                await _db.InsertAsync(file);
            }
        }

        public async Task<IList<PhysicianFile>> AllMine()
        {
            // Returns documents with a null PatientId; ToArray materializes the query before
            // returning.
            var files = await _db.GetAllAsync<PhysicianFile>(x => x.PatientId == null);
            return files.ToArray();
        }

        public async Task<PhysicianFile> One(int documentId)
        {
            return await _db.GetItemAsync<PhysicianFile>(x => x.Id == documentId);
        }

        public async Task<IList<PhysicianFile>> AllForPatient(int patientId)
        {
            var files = await _db.GetAllAsync<PhysicianFile>(x => x.PatientId == patientId);
            return files.ToArray();
        }

        public async Task<int> CountForPatient(int patientId)
        {
            return await _db.CountAsync<PhysicianFile>(x => x.PatientId == patientId);
        }

        public async Task UpdateFileInfo(int id, string? path = null)
        {
            var file = await _db.GetItemAsync<PhysicianFile>(x => x.Id == id);
            // A null path, or a FileNotFoundException from GetFileSize, falls through to clear
            // LocalPath and set LocalSize to 0. Any other exception propagates.
            try
            {
                if (path != null)
                {
                    var size = _fileService.GetFileSize(path);
                    file.LocalPath = path;
                    file.LocalSize = size;
                    await _db.UpdateAsync(file);
                    return;
                }
            }
            catch (FileNotFoundException) { }

            file.LocalPath = null;
            file.LocalSize = 0;
            await _db.UpdateAsync(file);
        }
    }
}
