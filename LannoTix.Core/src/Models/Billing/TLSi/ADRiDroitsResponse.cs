/*
 * Read-only wrapper around an acquerirLesDroits service response, set once through the
 * constructor.
 */
using AdriServiceReference;

namespace LannoTix.Core.Models.Billing.TLSi;

internal class ADRiDroitsResponse
{
	public acquerirLesDroitsResponse Droits { get; }

	/// <summary>
	/// Constructor
	/// </summary>
	public ADRiDroitsResponse(acquerirLesDroitsResponse droits) => Droits = droits;
}
