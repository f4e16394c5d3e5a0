/*
 * Weekday bit flags where each day's bit is 1 shifted left by its DayFilter value; Monday (1)
 * gives 0x2.
 */
using System;

namespace LannoTix.Core.Models.Enums;

[Flags]
public enum DayFilterFlag
{
    None = 0x0,
    Sunday = 0x1,
    Monday = 0x2,
    Tuesday = 0x4,
    Wednesday = 0x8,
    Thursday = 0x10,
    Friday = 0x20,
    Saturday = 0x40
}
