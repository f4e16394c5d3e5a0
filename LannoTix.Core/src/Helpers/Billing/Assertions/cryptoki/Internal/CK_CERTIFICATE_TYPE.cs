/*
 * Certificate type codes for cryptoki interop, stored as uint; the unnumbered members count on
 * implicitly, so the attribute certificate is 1 and WTLS is 2.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

internal enum CK_CERTIFICATE_TYPE:uint
{
    CKC_X_509 = 0,
    CKC_X_509_ATTR_CERT,
    CKC_WTLS,
    CKC_VENDOR_DEFINED=0x80000000
}
