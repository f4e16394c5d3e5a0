namespace LannoTix.Core.Models.Enums;

/// <summary>
/// AndroidAppSms is a separate value (2), distinct from Android (1).
/// </summary>
public enum ApplicationType
{
    IOs,
    Android,
    AndroidAppSms,
}
