/*
 * Device form factors; Phone is 0, the default value.
 */
namespace LannoTix.Core.Models.Enums;

public enum DeviceType
{
    Phone,
    Tablet
}
