/*
 * Push notification bit flags combined with OR; bit 0x2 is unused, so AppointmentCancelled is
 * 0x04, not 0x02.
 */
using System;

namespace LannoTix.Core.Models.Enums;

[Flags]
public enum PushNotificationType
{
    None = 0x0,
    /// <summary>
    /// Lowest bit; a mask such as NewOnlineAppointment | NewSmsMessage equals 0x21.
    /// </summary>
    NewOnlineAppointment = 0x01,
    AppointmentCancelled = 0x04,
    AppointmentAccepted = 0x08,
    AppointmentRefused = 0x10,
    NewSmsMessage = 0x20,
    NewOnlinePatient = 0x40,
    NewPatientOnQueue = 0x80,
    NewContactMessage = 0x100,
    NewDocument = 0x200,
    AppointmentToBeConfirmedFromAgenda = 0x400,
    AppointmentCancelledFromAgenda = 0x800
    ,
    SmsAppNotSent = 0x1000,
    PatientInWaitingRoom = 0x2000,
}
