namespace LannoTix.Core.Models.Api.Push
{
	/// <summary>
	/// Screen opened when the user taps a push notification.
	/// </summary>
	public enum NotificationRedirection
	{
		Appointment,         // Aller sur le rdv
		Patient,             // Aller sur la fiche patient
		PatientAppoitments,  // Aller sur l'onglet du patient
		PatientNotifications, // Aller sur la notification patient
		SmsReminder          // Ouvrir le popup pour envoyer les sms
	}
}
