/*
 * Source software as bit flags that combine with bitwise OR; None is zero, so Vega | KineMax
 * equals 0x5.
 */
using System;

namespace LannoTix.Core.Models.Bridge;

[Flags]
public enum SoftwareSource
{
    None = 0x0,
    Vega = 0x1,
    Kine4000 = 0x2,
    KineMax = 0x4,
}
