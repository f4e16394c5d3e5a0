/*
 * Cryptoki certificate type codes as explicit uint values; vendor-defined codes set the top bit,
 * 0x80000000.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki;

/// <summary>
/// Certificate Handling
/// </summary>
public enum CertificateType : uint
{
	X_509 = 0x00000000,
	X_509_ATTR_CERT = 0x00000001,
	CKC_WTLS = 0x00000002,
	VENDOR_DEFINED = 0x80000000
}
