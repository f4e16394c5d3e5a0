/*
 * Token status bits that can be combined via [Flags]; the low bits describe capabilities and setup
 * state, while the bits from 0x00010000 upward report user and SO PIN counters, lock and
 * pending-change state.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

[Flags]
internal enum CK_TOKEN_INFO_FLAGS:uint
{
    CKF_RNG =0x1,
    CKF_WRITE_PROTECTED =0x2,
    CKF_LOGIN_REQUIRED =0x4,
    CKF_USER_PIN_INITIALIZED =0x8,
    /// <summary>
    /// 0x10 is skipped, so that bit has no named member.
    /// </summary>
    CKF_RESTORE_KEY_NOT_NEEDED =0x20,
    CKF_CLOCK_ON_TOKEN =0x40,
    CKF_PROTECTED_AUTHENTICATION_PATH =0x100,
    CKF_DUAL_CRYPTO_OPERATIONS =0x200,
    CKF_TOKEN_INITIALIZED =0x400, 
    CKF_SECONDARY_AUTHENTICATION =0x800, 
    CKF_USER_PIN_COUNT_LOW =0x00010000,
    CKF_USER_PIN_FINAL_TRY =0x00020000,
    CKF_USER_PIN_LOCKED =0x00040000,
    CKF_USER_PIN_TO_BE_CHANGED =0x00080000,
    CKF_SO_PIN_COUNT_LOW =0x00100000,
    CKF_SO_PIN_FINAL_TRY =0x00200000,
    CKF_SO_PIN_LOCKED =0x00400000,
    CKF_SO_PIN_TO_BE_CHANGED =0x00800000,
}
