/*
 * Holds one work-accident coverage entry for a care beneficiary: the managing organism as regime,
 * caisse and centre codes, plus the accident identifier, its management code and a support code.
 * Entries come from one of two sources. From Vitale card data, a packed organism string is split
 * by position in TryParseOrganismeGestionnaire. From ADRi service objects, each code arrives as
 * its own string and is parsed in the constructors. Every setter skips equal values and otherwise
 * raises PropertyChanged through PropertyNotification, and Newtonsoft.Json writes the properties
 * under the one-letter keys a to f.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Views;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Newtonsoft.Json;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Enums;

namespace LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins;

class BsAccidentDuTravail : PropertyNotification
{
    /// <summary>
    /// Each field keeps its default ((CodeRegime)0, 0 or null) whenever a constructor or the parser
    /// cannot read the matching source value.
    /// </summary>
    private CodeRegime _codeRegime;
    private short _codeCaisseGestionnaire;
    private short _codeCentreGestionnaire;
    private string _identifiantAccidentDuTravail;
    private string _codeGestionAssurance;
    private string _codeSupport;

    /// <summary>
    ///     23.4.6.10.2 CodeRegime
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public CodeRegime CodeRegime
    {
        get => _codeRegime;
        set
        {
            // The equality guard stops repeated assignments of the same value from raising
            // PropertyChanged, so a fresh instance set to regime 0 notifies nothing.
            if (_codeRegime == value)
            {
                return;
            }

            _codeRegime = value;
            RaisePropertyChanged(nameof(CodeRegime));
        }
    }

    /// <summary>
    ///     23.4.6.10.3 CodeCaisseGestionnaire
    /// </summary>
    [JsonProperty(PropertyName = "b")]
    public short CodeCaisseGestionnaire
    {
        get => _codeCaisseGestionnaire;
        set
        {
            if (_codeCaisseGestionnaire == value)
            {
                return;
            }

            _codeCaisseGestionnaire = value;
            RaisePropertyChanged(nameof(CodeCaisseGestionnaire));
        }
    }

    /// <summary>
    ///     23.4.6.10.4 CodeCentreGestionnaire
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public short CodeCentreGestionnaire
    {
        get => _codeCentreGestionnaire;
        set
        {
            if (_codeCentreGestionnaire == value)
            {
                return;
            }

            _codeCentreGestionnaire = value;
            RaisePropertyChanged(nameof(CodeCentreGestionnaire));
        }
    }

    /// <summary>
    ///     23.4.6.10.6 IdentifiantAccidentDuTravail
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public string IdentifiantAccidentDuTravail
    {
        get => _identifiantAccidentDuTravail;
        set
        {
            // Ordinal comparison treats a case-only difference as a change and notifies it, while
            // two nulls compare equal and are skipped.
            if (string.Equals(_identifiantAccidentDuTravail, value, StringComparison.Ordinal))
            {
                return;
            }

            _identifiantAccidentDuTravail = value;
            RaisePropertyChanged(nameof(IdentifiantAccidentDuTravail));
        }
    }

    /// <summary>
    ///     23.4.6.10.7 CodeGestionAssurance
    /// </summary>
    [JsonProperty(PropertyName = "e")]
    public string CodeGestionAssurance
    {
        get => _codeGestionAssurance;
        set
        {
            if (string.Equals(_codeGestionAssurance, value, StringComparison.Ordinal))
            {
                return;
            }

            _codeGestionAssurance = value;
            RaisePropertyChanged(nameof(CodeGestionAssurance));
        }
    }

    /// <summary>
    ///     23.4.6.10.8 CodeSupport
    /// </summary>
    [JsonProperty(PropertyName = "f")]
    public string CodeSupport
    {
        get => _codeSupport;
        set
        {
            if (string.Equals(_codeSupport, value, StringComparison.Ordinal))
            {
                return;
            }

            _codeSupport = value;
            RaisePropertyChanged(nameof(CodeSupport));
        }
    }

    /// <summary>
    /// Reads up to three slot groups of organism, identifier and code, in the order base, 1, 2. A
    /// slot whose organism string fails to parse is skipped, so list positions need not match slot
    /// numbers. Both null input and zero parsed slots return null, never an empty list.
    /// </summary>
    public static List<BsAccidentDuTravail> ToOrganismeAmoAt(VitaleDonneesAT vitaleDonneesAt)
    {
        if (vitaleDonneesAt == null)
        {
            return null;
        }

        var organismesAmoAt = new List<BsAccidentDuTravail>();

        if (TryParseOrganismeGestionnaire(vitaleDonneesAt.OrganismeGestionnaire,
                out var organismeAmoAt))
        {
            organismeAmoAt.IdentifiantAccidentDuTravail = vitaleDonneesAt.IdentifiantAT;
            organismeAmoAt.CodeGestionAssurance = vitaleDonneesAt.CodeAT;
            // Entries from the card always get the fixed support text Carte Vitale; the ADRi path
            // takes it from the default accident instead.
            organismeAmoAt.CodeSupport = "Carte Vitale";
            organismesAmoAt.Add(organismeAmoAt);
        }

        if (TryParseOrganismeGestionnaire(vitaleDonneesAt.OrganismeGestionnaire1,
                out var organismeAmoAt1))
        {
            organismeAmoAt1.IdentifiantAccidentDuTravail = vitaleDonneesAt.IdentifiantAT1;
            organismeAmoAt1.CodeGestionAssurance = vitaleDonneesAt.CodeAT1;
            organismeAmoAt1.CodeSupport = "Carte Vitale";
            organismesAmoAt.Add(organismeAmoAt1);
        }

        if (TryParseOrganismeGestionnaire(vitaleDonneesAt.OrganismeGestionnaire2,
                out var organismeAmoAt2))
        {
            organismeAmoAt2.IdentifiantAccidentDuTravail = vitaleDonneesAt.IdentifiantAT2;
            organismeAmoAt2.CodeGestionAssurance = vitaleDonneesAt.CodeAT2;
            organismeAmoAt2.CodeSupport = "Carte Vitale";
            organismesAmoAt.Add(organismeAmoAt2);
        }
        return !organismesAmoAt.Any() ? null : organismesAmoAt;
    }

    /// <summary>
    /// Puts the default accident first when present, then each declared accident in service order.
    /// The default uses the single-argument constructor, so only its three organism codes are
    /// filled. Each declared entry takes the default's CodePresentationSupportAMO as its support
    /// code, or null when there is no default.
    /// </summary>
    public static List<BsAccidentDuTravail> ToOrganismeAmoAt(
        AdriServiceReference.BeneficiaireDeSoins_SE_INFO_ADR beneficiaire)
    {
        var organismesAmoAt = new List<BsAccidentDuTravail>();

        if (beneficiaire.AccidentDeTravailParDefaut != null)
        {
            organismesAmoAt.Add(new BsAccidentDuTravail(beneficiaire.AccidentDeTravailParDefaut));
        }

        // A null or empty declared list returns the default alone, or null when that is missing
        // too.
        if (beneficiaire.AccidentDeTravailDeclare == null || !beneficiaire.AccidentDeTravailDeclare.Any())
        {
            return !organismesAmoAt.Any() ? null : organismesAmoAt;
        }

        organismesAmoAt.AddRange(beneficiaire.AccidentDeTravailDeclare
            .Select(x => new BsAccidentDuTravail(x, beneficiaire.AccidentDeTravailParDefaut?.CodePresentationSupportAMO)
            ));
        return organismesAmoAt;
    }

    /// <summary>
    /// Splits by position: characters 0-1 give the regime, 2-4 the caisse and 5-7 the centre, and
    /// the string must be at least nine characters although only eight are read. For example,
    /// "011234567" gives regime (CodeRegime)1, caisse 123 and centre 456. The out object is new on
    /// every call, and fields set before a failing step stay set, so it is meaningful only when
    /// true is returned.
    /// </summary>
    private static bool TryParseOrganismeGestionnaire(string organismeGestionnaire, out BsAccidentDuTravail organismeAmoAt)
    {
        organismeAmoAt = new BsAccidentDuTravail();

        if (string.IsNullOrEmpty(organismeGestionnaire) || organismeGestionnaire.Length < 9)
        {
            return false;
        }

        // Default integer parsing also accepts surrounding whitespace and a sign, such as " 1" or
        // "-1". The enum cast keeps any number, whether or not it is a defined member.
        if (!int.TryParse(organismeGestionnaire[..2], out var codeRegime))
        {
            return false;
        }

        organismeAmoAt.CodeRegime = (CodeRegime)codeRegime;

        if (!short.TryParse(organismeGestionnaire.Substring(2, 3), out var codeCaisse))
        {
            return false;
        }

        organismeAmoAt.CodeCaisseGestionnaire = codeCaisse;

        if (!short.TryParse(organismeGestionnaire.Substring(5, 3), out var codeCentre))
        {
            return false;
        }

        organismeAmoAt.CodeCentreGestionnaire = codeCentre;
        return true;
    }

    public BsAccidentDuTravail()
    {
    }

    /// <summary>
    /// Copies only the three organism codes; identifier, management code and support stay null.
    /// </summary>
    public BsAccidentDuTravail(VitaleDonneesAssure vitaleDonneesAssure)
    {
        CodeRegime = vitaleDonneesAssure.CodeRegime;
        CodeCaisseGestionnaire = vitaleDonneesAssure.CaisseGestionnaire;
        CodeCentreGestionnaire = vitaleDonneesAssure.CentreGestionnaire;
    }

    /// <summary>
    /// Each code is parsed separately, so a null, non-numeric or out-of-range value such as "40000"
    /// leaves only that property at 0.
    /// </summary>
    public BsAccidentDuTravail(AdriServiceReference.OrganismeAMO_SE_INFO_ADR donneesAssure)
    {
        if (int.TryParse(donneesAssure.CodeRegime, out var codeRegime))
        {
            CodeRegime = (CodeRegime)codeRegime;
        }

        if (short.TryParse(donneesAssure.CodeCaisseGestionnaire, out var codeCaisse))
        {
            CodeCaisseGestionnaire = codeCaisse;
        }

        if (short.TryParse(donneesAssure.CodeCentreGestionnaire, out var codeCentre))
        {
            CodeCentreGestionnaire = codeCentre;
        }
    }

    /// <summary>
    /// Parses the organism codes from the nested OrganismeAMO the same way as the constructor
    /// above, then copies the identifier and management code unchanged and takes the support code
    /// from the caller.
    /// </summary>
    public BsAccidentDuTravail(AdriServiceReference.AccidentDeTravailDeclare_SE_INFO_ADR donneesAssure,
        string codePresentationSupportAMO)
    {
        var donneesOrganisme = donneesAssure.OrganismeAMO;

        if (int.TryParse(donneesOrganisme.CodeRegime, out var codeRegime))
        {
            CodeRegime = (CodeRegime)codeRegime;
        }

        if (short.TryParse(donneesOrganisme.CodeCaisseGestionnaire, out var codeCaisse))
        {
            CodeCaisseGestionnaire = codeCaisse;
        }

        if (short.TryParse(donneesOrganisme.CodeCentreGestionnaire, out var codeCentre))
        {
            CodeCentreGestionnaire = codeCentre;
        }

        IdentifiantAccidentDuTravail = donneesAssure.IdentifiantAT;
        CodeGestionAssurance = donneesAssure.CodegestionAssuranceATdeclare;
        CodeSupport = codePresentationSupportAMO;
    }
}
