using Newtonsoft.Json;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Vega;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Bridge;

/// <summary>
/// One patient's unpaid sessions and appointments, as shown in the debts list.
/// </summary>
public class PatientDebts
{
	/// <summary>
	/// Patient identity from amadeus, use to get patient name and ss number
	/// </summary>
	public Patient Patient { get; set; }

	/// <summary>
	/// List of sessions to put up to date
	/// </summary>
	public IList<SessionPrice> SessionsToBill { get; set; }

	/// <summary>
	/// Appointments not yet billed, kept beside the priced sessions above.
	/// </summary>
	public IList<VegaAppointment> AppointmentsToBill { get; set; }

	/// <summary>
	/// Number of appointment in few weeks to put up to date
	/// </summary>
	public int AppointmentsToBillCount { get; set; }

	/// <summary>
	/// List of referent professional for this patient
	/// </summary>
	public IList<string> RefPs { get; set; }

	/// <summary>
	/// Date of the last session to put up to date
	/// </summary>
	public DateTime LastSession { get; set; }

	/// <summary>
	/// For filter by next or last appoitnment
	/// </summary>
	public DateTime? NextOrLastAppointmentDate { get; set; }

	/// <summary>
	/// Do the appointment happened already ?
	/// </summary>
	public bool IsPastAppointment { get; set; }

	/// <summary>
	/// Total sessions to put up to date
	/// </summary>
	public SessionPrice TotalSessions { get; set; }
}
