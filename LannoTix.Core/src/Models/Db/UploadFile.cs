/*
 * Describes a local file queued for upload, with its patient link, visibility, notes, size and
 * upload status. It is stored as a SQLite row whose id is assigned on insert.
 */
using LannoTix.Core.Interfaces;
using Mobile.Core.Models.Enums;
using SQLite;

namespace LannoTix.Core.Models.Db
{
    public class UploadFile : IUploadFile
    {
        [PrimaryKey, AutoIncrement] 
        public int Id { get; set; }
        public string Title { get; set; }
        public string PatientNote { get; set; }
        public string Note { get; set; }
        public int? PatientId { get; set; }
        public bool IsVisibleForPatient { get; set; }
        public string LocalPath { get; set; }
        public string FileName { get; set; }
        public UploadStatus UploadStatus { get; set; }
        public string Message { get; set; }
        public int RemoteId { get; set; }
        public long LocalSize { get; set; }
    }
}
