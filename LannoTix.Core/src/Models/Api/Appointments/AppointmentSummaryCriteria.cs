namespace LannoTix.Core.Models.Api.Appointments
{
	public enum AppointmentSummaryCriteria
	{
		/// <summary>
		/// Last returns at most the 20 most recently modified appointments.
		/// </summary>
		Last,                 // Les 20 derniers modifiés
		BookedThatDay,        // Rdv pris par les patients ce jour
		StartThatDay,         // Rdv démarrant ce jour
		WithAppointmentThisWeek,  // Rdv avec RDv cette semaine
		WithAppointmentNextWeek   // Rdv avec RDv semaine suivante
	}
}
