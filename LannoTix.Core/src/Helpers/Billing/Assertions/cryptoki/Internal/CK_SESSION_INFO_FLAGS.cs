/*
 * Bit values for session info flags, sized as uint so they fit a 32-bit native field.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

internal enum CK_SESSION_INFO_FLAGS:uint
{
    CKF_RW_SESSION =0x2,
    CKF_SERIAL_SESSION =0x4,
}
