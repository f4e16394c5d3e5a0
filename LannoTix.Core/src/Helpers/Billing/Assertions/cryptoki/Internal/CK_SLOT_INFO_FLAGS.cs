/*
 * Slot capability bits; [Flags] lets them be combined and tested individually.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

[Flags]
internal enum CK_SLOT_INFO_FLAGS:uint
{
    CKF_TOKEN_PRESENT=0x1,
    CKF_REMOVABLE_DEVICE=0x2,
    CKF_HW_SLOT=0x4,
}
