/*
 * Notification kinds numbered implicitly 0 to 40 in declaration order, so inserting or reordering
 * members shifts the value of every member after the change.
 */
namespace LannoTix.Core.Models.Db;

public enum NotificationType
{
    /// <summary>
    /// Value 0, and therefore the default of an unset NotificationType.
    /// </summary>
    NewAppointment,
    NewAppointmentToConfirm,
    AppointmentToCancel,
    AppointmentCanceled,
    AppointmentNotConfirmed,
    NewLocalPatient,
    NewOnlinePatientRelation,
    NewPatientInQueueList,
    AppointmentConfirmed,
    AppointmentCancellationConfirmed,
    Message,
    PatientAccountCreated,
    AppointmentMoved,
    Note,
    PatientArchived,
    PatientUnarchived,
    SmsReminderLaunched,
    SmsPatientCanConfirmLaunched,
    AppointmentSmsMessage,
    SmsNotSent,
    SmsMessage,
    RemovePatientFromQueueList,
    NewPatientFile,
    NewFile,
    PatientFileDeleted,
    FileDeleted,
    DocumentRequest,
    PatientDeleted,
    MailSummary,
    AppointmentDeleted,
    SmsInvitation,
    SmsCancelation,
    AppointmentReset,
    SmsSummary,
    NewFreeBooking,
    PatientLinked,
    PatientUnlinked,
    SmsMoved,
    AppointmentPatientInWaitingRoom,
    AppointmentPresent,
    /// <summary>
    /// Last member, value 40; appending new members after it leaves every earlier value unchanged.
    /// </summary>
    AppointmentAbsent
}
