using Newtonsoft.Json;
using LannoTix.Core.Interfaces;
using SQLite;

namespace LannoTix.Core.Models.Db
{
    /// <summary>
    /// Represents a file associated with a patient,
    /// that can be added by a physician to a patient
    /// </summary>
    public class PhysicianFile : LannoTix.Core.Models.Api.ModelBaseApi, IUploadFile
    {
        /// <summary>
        /// CreationDate is the local time of construction.
        /// </summary>
        public PhysicianFile()
        {
            CreationDate = DateTime.Now;
        }

        /// <summary>
        /// The copy constructor leaves Id, file data and CreationDate at their defaults, so a copy
        /// is a new record that still needs its own file data.
        /// </summary>
        public PhysicianFile(IUploadFile other)
        {
            Title = other.Title;
            Note = other.Note;
            PatientId = other.PatientId;
            IsVisibleForPatient = other.IsVisibleForPatient;
            PatientNote = other.PatientNote;
        }

        [JsonProperty("a")]
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty("b")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets name of the file. It is not its local path.
        /// </summary>
        [JsonProperty("c")]
        public string FileName { get; set; }

        [JsonProperty("d")]
        public string ContentType { get; set; }

        [JsonProperty("e")]
        public long Size { get; set; }

        [JsonProperty("f")]
        public FileType FileType { get; set; }

        [JsonProperty("m")]
        public NotificationAuthor From { get; set; }

        /// <summary>
        /// Gets or sets the title can be chosen by the author to qualify the documeent.
        /// </summary>
        [JsonProperty("g")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets an additional information an author can provide about the file.
        /// </summary>
        [JsonProperty("h")]
        public string Note { get; set; }

        /// <summary>
        /// Gets or sets whether the file is visible for the patient
        /// </summary>
        [JsonProperty("i")]
        public bool IsVisibleForPatient { get; set; }
        /// <summary>
        /// The deletion fields are kept only in the local table and never sent to the server.
        /// </summary>
        [JsonIgnore]
        public bool IsRemotelyDeleted { get; set; }
        [JsonIgnore]
        public DateTime? DeletionDate{ get; set; }

        [JsonProperty("j")]
        public string PhysicianId { get; set; }

        [JsonProperty("k")]
        public int? PatientId { get; set; }

        [JsonProperty("l")]
        public int? AppointmentId { get; set; }

        /// <summary>
        /// The note for the patient
        /// </summary>
        [JsonProperty("n")]
        public string PatientNote { get; set; }
        [JsonProperty("o")]
        public DateTime? LastFileModification { get; set; }
        [JsonProperty("p")]
        public int? PrescriptionId { get; set; }

        /// <summary>
        /// LocalPath and LocalSize describe the copy on this device and are not exchanged; FileName
        /// is the remote name.
        /// </summary>
        [JsonIgnore]
        public string LocalPath { get; set; }

        [JsonIgnore]
        public long LocalSize { get; set; }
    }

}
