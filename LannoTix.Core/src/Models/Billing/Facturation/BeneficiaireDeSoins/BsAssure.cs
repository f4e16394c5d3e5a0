/*
 * Holds the insured person's NIR, its key and the health-insurance management code, filled from
 * Vitale card data or from an ADRi service object; setters notify only on an ordinal change, and
 * JSON uses the keys a, b and c.
 */
using System;
using Mobile.Core.Views;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins;

class BsAssure : PropertyNotification
{
    /// <summary>
    /// All three values stay null until a constructor or setter assigns them.
    /// </summary>
    private string _nirAssure;
    private string _cleNirAssure;
    private string _codeGestionAm;

    /// <summary>
    ///     23.2.1.1. NirAssure
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public string NirAssure
    {
        get => _nirAssure;
        set
        {
            if (string.Equals(_nirAssure, value, StringComparison.Ordinal))
            {
                return;
            }

            _nirAssure = value;
            RaisePropertyChanged(nameof(NirAssure));
        }
    }

    /// <summary>
    ///     23.2.1.2. CleDuNirAssure
    /// </summary>
    [JsonProperty(PropertyName = "b")]
    public string CleNirAssure
    {
        get => _cleNirAssure;
        set
        {
            if (string.Equals(_cleNirAssure, value, StringComparison.Ordinal))
            {
                return;
            }

            _cleNirAssure = value;
            RaisePropertyChanged(nameof(CleNirAssure));
        }
    }

    /// <summary>
    ///     23.2.1.3. CodeGestionAm
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public string CodeGestionAM
    {
        get => _codeGestionAm;
        set
        {
            if (string.Equals(_codeGestionAm, value, StringComparison.Ordinal))
            {
                return;
            }

            _codeGestionAm = value;
            RaisePropertyChanged(nameof(CodeGestionAM));
        }
    }

    public BsAssure()
    {
    }

    /// <summary>
    /// Copies the three strings as given, with no format or key check.
    /// </summary>
    public BsAssure(VitaleDonneesAssure donneesAssure)
    {
        NirAssure = donneesAssure.NumeroNationalImmatriculation;
        CleNirAssure = donneesAssure.CleNir;
        CodeGestionAM = donneesAssure.CodeGestion;
    }

    /// <summary>
    /// Number and key are read straight from the nested NIRassure object, so a null NIRassure
    /// throws a NullReferenceException.
    /// </summary>
    public BsAssure(AdriServiceReference.Assure_SE_INFO_ADR assure)
    {
        NirAssure = assure.NIRassure.Num;
        CleNirAssure = assure.NIRassure.Cle;
        CodeGestionAM = assure.CodeGestionAMassure;
    }
}
