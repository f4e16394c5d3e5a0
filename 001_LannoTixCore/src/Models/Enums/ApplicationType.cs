namespace LannoTix.Core.Models.Enums;

/// <summary>
/// AndroidSms is a separate value (2), distinct from Android (1).
/// </summary>
public enum ApplicationType
{
    IOs,
    Android,
    AndroidSms,
}
