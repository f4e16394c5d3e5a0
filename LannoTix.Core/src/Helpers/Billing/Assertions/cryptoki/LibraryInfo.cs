namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki;

/// <summary>
/// Library information as returned by the PKCS#11 C_GetInfo call.
/// </summary>
public struct LibraryInfo
{
	/// <summary>
	/// PKCS#11 version.
	/// </summary>
	public CryptokiVersion CryptokiVersion;

	/// <summary>
	/// Manufacturer of the library.
	/// </summary>
	public string ManufacturerID;

	/// <summary>
	/// Description of the library.
	/// </summary>
	public string LibraryDescription;

	/// <summary>
	/// Version of the library.
	/// </summary>
	public CryptokiVersion LibraryVersion;
}
