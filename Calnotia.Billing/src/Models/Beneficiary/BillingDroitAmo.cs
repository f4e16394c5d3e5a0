/*
 * Start and end of the AMO rights period; either may be unset.
 */
using System;

namespace Calnotia.Billing.Models.Beneficiary;

internal class BillingDroitAmo
{
    public DateTime? DateDebutAmo { get; set; }
    public DateTime? DateFinAmo { get; set; }
}
