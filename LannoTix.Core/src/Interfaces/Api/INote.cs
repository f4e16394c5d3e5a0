/*
 * Describes a note exchanged with the API. It adds identity, physician and patient links, text,
 * dates, colour and display flags to the IModelBase fields.
 */
using LannoTix.Core.Models.Enums;
using System;

namespace LannoTix.Core.Interfaces.Api
{
    public interface INote : IModelBase
	{
		public int Id { get; set; }
		public string PhysicianId { get; set; }
		/// <summary>
		/// Nullable, so a note can exist without a patient.
		/// </summary>
		public int? PatientId { get; set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime Date { get; set; }
		public SlotColor? Color { get; set; }
		public bool IsVisibleInAgenda { get; set; }
        public bool IsVisibleInHome { get; set; }
        public int Icons { get; set; }
    }
}
