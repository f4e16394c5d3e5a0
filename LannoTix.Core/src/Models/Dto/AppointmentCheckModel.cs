/*
 * Holds the JSON shapes returned when appointments are checked for conflicts or moves.
 * AppointmentCheckDTO is built from a clashing Appointment, and TryAddReason then records why that
 * slot clashes from the match's status and privacy. The move models carry one outcome per
 * appointment of a reschedule check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Dto
{
	public class AppointmentCheckModel
	{
		/// <summary>
		/// Keys are single letters and the same letter means different fields in different classes,
		/// so renaming one changes the JSON that readers of this model expect.
		/// </summary>
		[JsonProperty(PropertyName = "a")]
		public string EndDate { get; set; }

		[JsonProperty(PropertyName = "b")]
		public int NbConflicts { get; set; }

		[JsonProperty(PropertyName = "c")]
		public IEnumerable<AppointmentCheckDTO> Results { get; set; }
	}

	public class AppointmentMoveCheckModel
	{
		/// <summary>
		/// Starting from an empty sequence keeps Results non-null when the JSON has no "c" key or
		/// the object is built in code.
		/// </summary>
		public AppointmentMoveCheckModel()
		{
			Results = Enumerable.Empty<AppointmentMoveCheckDTO>();
		}

		[JsonProperty(PropertyName = "c")]
		public IEnumerable<AppointmentMoveCheckDTO> Results { get; set; }
	}

	public class AppointmentCheckDTO
	{
		public AppointmentCheckDTO()
		{
		}

		/// <summary>
		/// Copies the match's start time twice: as a raw DateTime and as display text made of the
		/// weekday name, the day without a leading zero and the month name, in the culture given by
		/// CultureInfoExtension.DateTimeUpperCase. The id and recurrence count come from the
		/// caller.
		/// </summary>
		public AppointmentCheckDTO(Appointment match, int currentReccurenceCount, int id)
		{
			Date = match.StartDateTime;
			ReccurenceCount = currentReccurenceCount;
			DateStr = match.StartDateTime.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);
			Id = id;
		}

		/// <summary>
		/// Sets Reason and Message and returns true only for ToBeConfirmed or Confirmed matches.
		/// Any other status leaves both untouched and returns false. Private matches get a message
		/// without the subject. A null Subject gives "rendez-vous avec " with nothing after it.
		/// </summary>
		public bool TryAddReason(Appointment match)
		{
			var appointmentChecked = default(bool);
			switch (match.Status)
			{
				case AppointmentStatus.ToBeConfirmed:
					if (match.IsPrivate)
					{
						SetReason(CheckError.HasPrivateToBeConfirmed, "rendez-vous privé à confirmer");
					}
					else
					{
						SetReason(CheckError.HasAppointmentToBeConfirmed, $"rendez-vous à confirmer avec {match.Subject}");
					}

					appointmentChecked = true;
					break;

				case AppointmentStatus.Confirmed:
					if (match.IsPrivate)
					{
						SetReason(CheckError.HasPrivate, "rendez-vous privé");
					}
					else
					{
						SetReason(CheckError.HasAppointment, $"rendez-vous avec {match.Subject}");
					}

					appointmentChecked = true;
					break;
				case AppointmentStatus.Available:
				case AppointmentStatus.Cancelled:
				default:
					break;
			}

			return appointmentChecked;
		}

		private void SetReason(CheckError reason, string message)
		{
			Reason = reason;
			Message = message;
		}

		[JsonProperty(PropertyName = "a")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "b")]
		public int ReccurenceCount { get; set; }

		[JsonProperty(PropertyName = "c")]
		public DateTime Date { get; set; }

		[JsonProperty(PropertyName = "d")]
		public string Message { get; set; }

		[JsonProperty(PropertyName = "e")]
		public bool DontAdd { get; set; }

		[JsonProperty(PropertyName = "f")]
		public bool KeepAssets { get; set; }

		[JsonProperty(PropertyName = "g")]
		public CheckError Reason { get; set; }

		[JsonProperty(PropertyName = "h")]
		public string DateStr { get; set; }

		[JsonProperty(PropertyName = "i")]
		public bool ForceAdd { get; set; }

		[JsonProperty(PropertyName = "j")]
		public string DateFormat { get; set; }

		/// <summary>
		/// JsonIgnore keeps this flag out of the serialized JSON in both directions.
		/// </summary>
		[JsonIgnore]
		public bool IsWeekAssignation { get; set; }
	}


	public class AppointmentMoveCheckDTO : ICheckAppointment
	{
		public AppointmentMoveCheckDTO()
		{

		}

		[JsonProperty(PropertyName = "a")]
		public int Order { get; set; }

		[JsonProperty(PropertyName = "i")]
		public int Id { get; set; }

		[JsonProperty(PropertyName = "b")]
		public string OldDate { get; set; }

		[JsonProperty(PropertyName = "c")]
		public AppointmentStatus Status { get; set; }

		[JsonProperty(PropertyName = "d")]
		public string NewDate { get; set; }

		[JsonProperty(PropertyName = "e")]
		public bool DontMove { get; set; }

		[JsonProperty(PropertyName = "f")]
		public CheckError Reason { get; set; }

		[JsonProperty(PropertyName = "g")]
		public string Message { get; set; }

	}
}
