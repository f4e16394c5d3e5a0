/*
 * Stores one SMS reminder result per phone number as a SQLite row. Each row is built either from
 * an appointment or from a bare patient id, plus an optional batch log. Fields that depend on the
 * batch fall back to defaults when no log is given, and the subject and physician name are kept
 * only for office sends.
 */
using LannoTix.Core.Models.Enums;
using SQLite;

namespace LannoTix.Core.Models.Db;

public class SmsLogItem
{
    public SmsLogItem()
    {
    }


    /// <summary>
    /// A missing PatientId becomes 0. With no batch log, SmsTraceId is 0, IsOffice is false and
    /// ErrorMessage gets a fixed fallback text. IsSuccess and SmsType stay at their defaults.
    /// </summary>
    public SmsLogItem(DateTime now, SmsBulkLog? smsBulkLog, Appointment appointment, string phone)
    {
        AppointmentId = appointment.Id;
        PatientId = appointment.PatientId ?? 0;
        SmsTraceId = smsBulkLog?.Id ?? 0;
        ReminderDate = now;
        PhoneNumber = phone;
       
        IsOffice = smsBulkLog?.IsForOffice ?? false;
        StartDateTime = appointment.StartDateTime;

        Status = appointment.Status;

        ErrorMessage = smsBulkLog != null ? smsBulkLog.Message : "Pas de log trouvé";

        if (smsBulkLog?.IsForOffice != true)
            return;

        Subject = appointment.Subject;
        if (appointment.Physician != null)
            PhysicianName = appointment.Physician.LastName + " " + appointment.Physician.FirstName;
    }

    /// <summary>
    /// Without an appointment, AppointmentId, Status and StartDateTime keep their defaults.
    /// </summary>
    public SmsLogItem(DateTime now, SmsBulkLog? smsBulkLog, int patientId, string phone, string physicianName)
    {
        PatientId = patientId;
        SmsTraceId = smsBulkLog?.Id ?? 0;
        ReminderDate = now;
        PhoneNumber = phone;
        
        IsOffice = smsBulkLog?.IsForOffice ?? false;
        
        ErrorMessage = smsBulkLog != null ? smsBulkLog.Message : "Pas de log trouvé";

        if (smsBulkLog?.IsForOffice != true)
            return;

        PhysicianName = physicianName;
    }

    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    /// <summary>
    /// Not stored; rows link to the appointment only through AppointmentId.
    /// </summary>
    [Ignore]
    public Appointment Appointment { get; set; }
    public int AppointmentId { get;set; }
    public int PatientId { get; set; }
    public int SmsTraceId { get; set; }
    public DateTime ReminderDate { get; set; }
    public string PhoneNumber { get; set; }
    public bool IsSuccess { get; set; }
    public string ErrorMessage { get; set; }
    public bool IsOffice { get; set; }
    public string Subject { get; set; }
    public string PhysicianName { get; set; }
    public AppointmentStatus Status { get; set; }
    public DateTime StartDateTime { get; set; }
    public SmsType SmsType { get; set; }
}
