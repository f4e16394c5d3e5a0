/*
 * Slot icon bit flags, one bit each from Check 0x1 to Star 0x10000000, 29 members, combined with
 * OR.
 */
using System;

namespace LannoTix.Core.Models.Enums;

/// <summary>
/// No member is zero, so a value with no icons set matches no name and prints as 0.
/// </summary>
[Flags]
public enum SlotIcon
{
    Check           = 0x1,
    Times           = 0x2,
    Flag            = 0x4,
    Bell            = 0x8,
    Phone           = 0x10,
    Exclamation     = 0x20,
    Filetext        = 0x40,
    Book            = 0x80,
    Calendar        = 0x100,
    AddressCard     = 0x200,
    CreditCard      = 0x400,
    Play            = 0x800,
    Stop            = 0x1000,
    Refresh         = 0x2000,
    Female          = 0x4000,
    Male            = 0x8000,
    Heart           = 0x10000,
    Ambulance       = 0x20000,
    HSquare         = 0x40000,
    Deafness        = 0x80000,
    Blind           = 0x100000,
    Wheelchair      = 0x200000,
    Euro            = 0x400000,
    Birthday        = 0x800000,
    ThumbsUp        = 0x1000000,
    ThumbsDown      = 0x2000000,
    Plane           = 0x4000000,
    Football        = 0x8000000,
    /// <summary>
    /// Highest bit in use is bit 28, so any combination fits an int; Check | Star is 0x10000001.
    /// </summary>
    Star            = 0x10000000
}
