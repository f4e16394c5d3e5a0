/*
 * USB event kinds numbered 0 to 2; Unknown is 0, so an unset value reads as Unknown.
 */
namespace LannoTix.Core.Models.Billing.USB;

internal enum UsbEventType
{
    Unknown,
    CardInserted,
    CardRemoved,
}
