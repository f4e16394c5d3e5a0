/*
 * Stores and reads upload records through a DbAccessor supplied at construction, which every
 * method shares. QueueList fetches the records whose status counts as queued, Add inserts a record
 * and Update writes a record's changes back. Each method awaits the accessor's asynchronous call
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Db;
using Mobile.Core.Models.Enums;

namespace LannoTix.Core.Repositories
{
    public class UploadRepository
    {
        /// <summary>
        /// Every read and write goes through this accessor; the repository keeps no other state.
        /// </summary>
        private readonly DbAccessor _db;
        
        public UploadRepository(DbAccessor db)
        {
            _db = db;
        }
        
        /// <summary>
        /// The queue is every upload whose status is None (waiting), LaterSent, New, Error,
        /// CompletedWithErrors, InProgress or CompletedWithWarning; any other status is left out.
        /// </summary>
        public async Task<IList<UploadFile>> QueueList()
        {
            // ToList copies the awaited rows into a new list, so callers get an indexable IList.
            return (await _db.GetAllAsync<UploadFile>(x=> x.UploadStatus == UploadStatus.None
                || x.UploadStatus == UploadStatus.LaterSent
                || x.UploadStatus == UploadStatus.New 
                || x.UploadStatus == UploadStatus.Error 
                || x.UploadStatus == UploadStatus.CompletedWithErrors 
                || x.UploadStatus ==  UploadStatus.InProgress 
                || x.UploadStatus == UploadStatus.CompletedWithWarning)).ToList();
        }

        public async Task Add(UploadFile model)
        {
            await _db.InsertAsync(model);
        }

        public async Task Update(UploadFile model)
        {
            await _db.UpdateAsync(model);
        }
    }
}
