/*
 * Holds the care beneficiary's identity as billed: usual and family names, first name, certified
 * NIR with its key and certification date, birth date and five address lines. The Vitale
 * constructor parses both card dates through DateTimeExtensions.ToDateTime and can replace the
 * birth year. The ADRi constructor copies the certification date directly and moves the address
 * lines up by one. Every setter skips equal values and otherwise raises PropertyChanged, and JSON
 * serialization uses the one-letter keys a to l.
 */
using Mobile.Core.Views;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Newtonsoft.Json;
using Calnotia.Billing.Helpers;
using System;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins;

class BsBeneficiaireDeSoins : PropertyNotification
{
    private string _nomUsuel;
    private string _nomDeFamille;
    private string _prenom;
    private string _nirCertifie;
    private string _cleNirCertifie;
    /// <summary>
    /// Both dates default to DateTime.MinValue and keep that value whenever a source date fails to
    /// parse.
    /// </summary>
    private DateTime _dateCertificationNir;
    private DateTime _dateDeNaissance;
    private string _adresseLigne1;
    private string _adresseLigne2;
    private string _adresseLigne3;
    private string _adresseLigne4;
    private string _adresseLigne5;

    /// <summary>
    ///     23.4.6.1. NomUsuel
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public string NomUsuel
    {
        get => _nomUsuel;
        set
        {
            // Ordinal comparison stores and notifies a change in case only, such as dupont to
            // DUPONT.
            if (string.Equals(_nomUsuel, value, StringComparison.Ordinal))
            {
                return;
            }

            _nomUsuel = value;
            RaisePropertyChanged(nameof(NomUsuel));
        }
    }

    /// <summary>
    ///     23.4.6.2. NomDeFamille
    /// </summary>
    [JsonProperty(PropertyName = "b")]
    public string NomDeFamille
    {
        get => _nomDeFamille;
        set
        {
            if (string.Equals(_nomDeFamille, value, StringComparison.Ordinal))
            {
                return;
            }

            _nomDeFamille = value;
            RaisePropertyChanged(nameof(NomDeFamille));
        }
    }

    /// <summary>
    ///     23.4.6.3. PrenomUsuel
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public string Prenom
    {
        get => _prenom;
        set
        {
            if (string.Equals(_prenom, value, StringComparison.Ordinal))
            {
                return;
            }

            _prenom = value;
            RaisePropertyChanged(nameof(Prenom));
        }
    }

    /// <summary>
    ///     23.4.6.4. NirCertifie
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public string NirCertifie
    {
        get => _nirCertifie;
        set
        {
            if (string.Equals(_nirCertifie, value, StringComparison.Ordinal))
            {
                return;
            }

            _nirCertifie = value;
            RaisePropertyChanged(nameof(NirCertifie));
        }
    }

    /// <summary>
    ///     23.4.6.5. CleNirCertifie
    /// </summary>
    [JsonProperty(PropertyName = "e")]
    public string CleNirCertifie
    {
        get => _cleNirCertifie;
        set
        {
            if (string.Equals(_cleNirCertifie, value, StringComparison.Ordinal))
            {
                return;
            }

            _cleNirCertifie = value;
            RaisePropertyChanged(nameof(CleNirCertifie));
        }
    }

    /// <summary>
    ///     23.4.6.6. DateCertificationNir
    /// </summary>
    [JsonProperty(PropertyName = "f")]
    public DateTime DateCertificationNir
    {
        get => _dateCertificationNir;
        set
        {
            // DateTime.Equals compares ticks and ignores Kind, so a value that differs only in
            // Kind is neither stored nor notified.
            if (DateTime.Equals(_dateCertificationNir, value))
            {
                return;
            }

            _dateCertificationNir = value;
            RaisePropertyChanged(nameof(DateCertificationNir));
        }
    }

    /// <summary>
    ///     23.4.6.7. DateDeNaissance
    /// </summary>
    [JsonProperty(PropertyName = "g")]
    public DateTime DateDeNaissance
    {
        get => _dateDeNaissance;
        set
        {
            if (DateTime.Equals(_dateDeNaissance, value))
            {
                return;
            }

            _dateDeNaissance = value;
            RaisePropertyChanged(nameof(DateDeNaissance));
        }
    }

    /// <summary>
    ///     23.4.6.8. AdresseLigne1
    /// </summary>
    [JsonProperty(PropertyName = "h")]
    public string AdresseLigne1
    {
        get => _adresseLigne1;
        set
        {
            if (string.Equals(_adresseLigne1, value, StringComparison.Ordinal))
            {
                return;
            }

            _adresseLigne1 = value;
            RaisePropertyChanged(nameof(AdresseLigne1));
        }
    }

    /// <summary>
    ///     23.4.6.9. AdresseLigne2
    /// </summary>
    [JsonProperty(PropertyName = "i")]
    public string AdresseLigne2
    {
        get => _adresseLigne2;
        set
        {
            if (string.Equals(_adresseLigne2, value, StringComparison.Ordinal))
            {
                return;
            }

            _adresseLigne2 = value;
            RaisePropertyChanged(nameof(AdresseLigne2));
        }
    }

    /// <summary>
    ///     23.4.6.10. AdresseLigne3
    /// </summary>
    [JsonProperty(PropertyName = "j")]
    public string AdresseLigne3
    {
        get => _adresseLigne3;
        set
        {
            if (string.Equals(_adresseLigne3, value, StringComparison.Ordinal))
            {
                return;
            }

            _adresseLigne3 = value;
            RaisePropertyChanged(nameof(AdresseLigne3));
        }
    }

    /// <summary>
    ///     23.4.6.11. AdresseLigne4
    /// </summary>
    [JsonProperty(PropertyName = "k")]
    public string AdresseLigne4
    {
        get => _adresseLigne4;
        set
        {
            if (string.Equals(_adresseLigne4, value, StringComparison.Ordinal))
            {
                return;
            }

            _adresseLigne4 = value;
            RaisePropertyChanged(nameof(AdresseLigne4));
        }
    }

    /// <summary>
    ///     23.4.6.12. AdresseLigne5
    /// </summary>
    [JsonProperty(PropertyName = "l")]
    public string AdresseLigne5
    {
        get => _adresseLigne5;
        set
        {
            if (string.Equals(_adresseLigne5, value, StringComparison.Ordinal))
            {
                return;
            }

            _adresseLigne5 = value;
            RaisePropertyChanged(nameof(AdresseLigne5));
        }
    }

    /// <summary>
    /// Leaves every string null and both dates at MinValue, for callers that set the properties one
    /// by one.
    /// </summary>
    public BsBeneficiaireDeSoins()
    {
    }

    /// <summary>
    /// Copies names, NIR and address lines as given, and sets each of the two dates only when
    /// ToDateTime reports success.
    /// </summary>
    public BsBeneficiaireDeSoins(VitaleIdentite vitaleIdentite, int birthDateCentury)
    {
        NomUsuel = vitaleIdentite.NomUsuel;
        NomDeFamille = vitaleIdentite.NomDeFamille;
        Prenom = vitaleIdentite.Prenom;
        NirCertifie = vitaleIdentite.Nir;
        CleNirCertifie = vitaleIdentite.CleNir;
        if (DateTimeExtensions.ToDateTime(vitaleIdentite.DateCertificationNir, out var dateCertificationNir))
        {
            DateCertificationNir = dateCertificationNir;
        }

        if (DateTimeExtensions.ToDateTime(vitaleIdentite.DateNaissance, out var DateNaissance))
        {
            // Above 1900, birthDateCentury is used as the whole year: a parsed 15 March with
            // birthDateCentury 1987 becomes 1987-03-15. At 1900 or below, the parsed date is kept
            // as it is. A 29 February moved into a non-leap year makes the DateTime constructor
            // throw.
            DateDeNaissance = birthDateCentury > 1900
                ? new(birthDateCentury, DateNaissance.Month, DateNaissance.Day)
                : DateNaissance;
        }

        AdresseLigne1 = vitaleIdentite.AdresseLigne1;
        AdresseLigne2 = vitaleIdentite.AdresseLigne2;
        AdresseLigne3 = vitaleIdentite.AdresseLigne3;
        AdresseLigne4 = vitaleIdentite.AdresseLigne4;
        AdresseLigne5 = vitaleIdentite.AdresseLigne5;
    }

    /// <summary>
    /// Reads the number and key straight from NIRcertifie, so that object must not be null. The
    /// certification date is copied unparsed, while the birth date goes through ToDateTime and
    /// stays MinValue on failure.
    /// </summary>
    public BsBeneficiaireDeSoins(AdriServiceReference.BeneficiaireDeSoins_SE_INFO_ADR donneesBeneficiaire)
    {
        NomUsuel = donneesBeneficiaire.NomUsuel;
        NomDeFamille = donneesBeneficiaire.NomdeFamille;
        Prenom = donneesBeneficiaire.Prenom;
        NirCertifie = donneesBeneficiaire.NIRcertifie.Num;
        CleNirCertifie = donneesBeneficiaire.NIRcertifie.Cle;
        DateCertificationNir = donneesBeneficiaire.DatedeCertificationduNIR;
        if (DateTimeExtensions.ToDateTime(donneesBeneficiaire.DatedeNaissance, out var dateDeNaissance))
        {
            DateDeNaissance = dateDeNaissance;
        }

        AdresseLigne1 = donneesBeneficiaire.Adresseligne2;
        AdresseLigne2 = donneesBeneficiaire.Adresseligne3;
        AdresseLigne3 = donneesBeneficiaire.Adresseligne4;
        AdresseLigne4 = donneesBeneficiaire.Adresseligne5;
        AdresseLigne5 = donneesBeneficiaire.Adresseligne6;
    }
}
