/*
 * Login user kinds as explicit uint codes 0 to 2.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

internal enum CK_USER_TYPE:uint
{
    CKU_SO = 0,
    CKU_USER=1,
    CKU_CONTEXT_SPECIFIC=2,
}
