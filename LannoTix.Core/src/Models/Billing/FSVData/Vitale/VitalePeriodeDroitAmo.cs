/*
 * Holds an AMO rights period as two date strings. ToBillingDroitAmo converts them into a
 * BillingDroitAmo.
 */
using LannoTix.Core.Helpers.Billing;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Beneficiary;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitalePeriodeDroitAmo
{
    [DataMapping(0, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutAmo { get; set; }
    
    [DataMapping(1, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinAmo { get; set; }

    public BillingDroitAmo ToBillingDroitAmo()
    {
        // Each date is copied only when it parses, so a missing or invalid string leaves that
        // property at the BillingDroitAmo default.
        var droit = new BillingDroitAmo();
        if (DateDebutAmo.ToDateTime(out var debut))
            droit.DateDebutAmo = debut;
        if (DateFinAmo.ToDateTime(out var fin))
            droit.DateFinAmo = fin;
        return droit;
    }
}
