/*
 * Wraps a note edit: the note itself, a flag telling whether it belongs to an appointment, and an
 * array of icon integers.
 */
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class EditNoteApi
    {
        [JsonProperty(PropertyName="a")]
        public bool IsAppointment { get; set; }
        [JsonProperty(PropertyName="n")]
        public NoteApi Note { get; set; }
        [JsonProperty(PropertyName="i")]
        public int[] Icons { get; set; } 
    }
}
