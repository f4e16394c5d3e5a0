/*
 * Appointment bit flags that combine by OR; for example First | Last equals 0x11.
 */
using System;

namespace LannoTix.Core.Models.Enums;

[Flags]
public enum AppointmentInfo
{
    None            = 0x0,
    First           = 0x1,
    LastInPrescription = 0x2,
    InLastWeek      = 0x4,
    Over            = 0x8,
    Last            = 0x10,
}
