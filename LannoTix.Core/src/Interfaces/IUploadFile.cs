/*
 * Defines the editable fields of an uploaded file and the delay choices for a notification.
 */
namespace LannoTix.Core.Interfaces
{
	public interface IUploadFile
	{
		string Note { get; set; }
		bool IsVisibleForPatient { get; set; }
		int? PatientId { get; set; }
		string Title { get; set; }
		string PatientNote { get; set; }
	}

	/// <summary>
	/// Values are implicit, from 0 for NoDelay to 5 for Day1.
	/// </summary>
	public enum NotificationDelay
	{
		NoDelay, // Immédiatement
		Hour1,   // 1 heure
		Hour2,   // 2 heures
		Hour4,   // 4 heures
		Hour8,   // 8 heures
		Day1     // 1 jour
	}
}
