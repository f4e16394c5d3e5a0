/*
 * Cryptoki object class codes, 0 through 8 plus vendor-defined 0x80000000. They are sequential
 * codes, not single bits, so compare whole values: Certificate (1) | PublicKey (2) gives 3, the
 * PrivateKey code.
 */
using System;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki;

/// <summary>
/// Object Classes
/// </summary>
[Flags]
public enum CryptokiClass : uint
{
	Data = 0x00000000,
	Certificate = 0x00000001,
	PublicKey = 0x00000002,
	PrivateKey = 0x00000003,
	SecretKey = 0x00000004,
	HardwareFeature = 0x00000005,
	DomainParameters = 0x00000006,
	Mechanism = 0x00000007,
	OneTimePasswordKey = 0x00000008,
	VendorDefined = 0x80000000
}
