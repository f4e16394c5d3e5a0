/*
 * Describes one billed service line: executing professional, service code, execution date,
 * coefficient, quantity, count, fee, beneficiary age, tariff contexts, tariff grid, forcing
 * indicators and place of execution. Every property follows one pattern: compare with the current
 * value, return on equality, otherwise store and raise PropertyChanged through
 * PropertyNotification. It carries no JsonProperty attributes, so Newtonsoft.Json, if used on it,
 * writes the full property names.
 */
using System;
using Mobile.Core.Views;

namespace LannoTix.Core.Models.Billing.Facturation.InformationsDesPrestations;

class IpPrestation : PropertyNotification
{
    /// <summary>
    /// The executant and place objects are created with the instance and stay non-null until a
    /// caller assigns null. Numbers start at 0, strings at null and the date at DateTime.MinValue.
    /// </summary>
    private IpPSExecutant _ipPSExecutant = new();
    private IpLieuExecutionPrestation _lieuExecutionPrestation = new();
    private string _codePrestation;
    private DateTime _dateExecution;
    private int _coefficient;
    private int _quantite;
    private int _denombrement;
    private int _montantHonoraire;
    private string _ageBeneficiaire;
    private int _contexteTarifairePs;
    private int _contexteTarifaireBs;
    private int _tauxAbattementIkInfirmer;
    private int _contexteCox;
    private int _grilleTarifaire;
    private int _indicateurForcageCompatibiliteCodePrestation;
    private int _indicateurForcageCodePrestation;

    /// <summary>
    ///     Professionnel de santé excutant. REQUIERT
    /// </summary>
    public IpPSExecutant ProfessionnelSanteExecutant
    {
        get => _ipPSExecutant;
        set
        {
            // IpPSExecutant does not override Equals, so this is reference equality. Assigning
            // another instance with identical values still notifies, while changing properties on
            // the held instance raises nothing here.
            if (Equals(_ipPSExecutant, value))
            {
                return;
            }

            _ipPSExecutant = value;
            RaisePropertyChanged(nameof(ProfessionnelSanteExecutant));
        }
    }

    /// <summary>
    ///     Code de la prestation auquel est rattaché le tarif ex : TCG. REQUIERT
    /// </summary>
    public string CodePrestation
    {
        get => _codePrestation;
        set
        {
            if (string.Equals(_codePrestation, value, StringComparison.Ordinal))
            {
                return;
            }

            _codePrestation = value;
            RaisePropertyChanged(nameof(CodePrestation));
        }
    }

    /// <summary>
    ///     Date d'exécution de la prestation. REQUIERT
    /// </summary>
    public DateTime DateExecution
    {
        get => _dateExecution;
        set
        {
            // A date that differs only in Kind, such as Local to Utc, counts as equal, so the new
            // value is dropped.
            if (DateTime.Equals(_dateExecution, value))
            {
                return;
            }

            _dateExecution = value;
            RaisePropertyChanged(nameof(DateExecution));
        }
    }

    /// <summary>
    ///     Coéficient
    /// </summary>
    public int Coefficient
    {
        get => _coefficient;
        set
        {
            if (_coefficient == value)
            {
                return;
            }

            _coefficient = value;
            RaisePropertyChanged(nameof(Coefficient));
        }
    }

    /// <summary>
    ///     Quantité
    /// </summary>
    public int Quantite
    {
        get => _quantite;
        set
        {
            if (_quantite == value)
            {
                return;
            }

            _quantite = value;
            RaisePropertyChanged(nameof(Quantite));
        }
    }

    /// <summary>
    ///     Dénombrement
    /// </summary>
    public int Denombrement
    {
        get => _denombrement;
        set
        {
            if (_denombrement == value)
            {
                return;
            }

            _denombrement = value;
            RaisePropertyChanged(nameof(Denombrement));
        }
    }

    /// <summary>
    ///     Montant honoraire. REQUIERT
    /// </summary>
    public int MontantHonoraire
    {
        // The amount is a whole number with no unit conversion or range check here, and negative
        // values are accepted.
        get => _montantHonoraire;
        set
        {
            if (_montantHonoraire == value)
            {
                return;
            }

            _montantHonoraire = value;
            RaisePropertyChanged(nameof(MontantHonoraire));
        }
    }

    /// <summary>
    ///     Âge du bénéficiaire. REQUIERT (si la prestation le requiert)
    /// </summary>
    public string AgeBeneficiaire
    {
        // Stored exactly as supplied and not derived from the beneficiary's birth date in this
        // class.
        get => _ageBeneficiaire;
        set
        {
            if (string.Equals(_ageBeneficiaire, value, StringComparison.Ordinal))
            {
                return;
            }

            _ageBeneficiaire = value;
            RaisePropertyChanged(nameof(AgeBeneficiaire));
        }
    }

    /// <summary>
    ///     Contexte Tarifaire
    /// </summary>
    public int ContexteTarifairePS
    {
        get => _contexteTarifairePs;
        set
        {
            // The PS and BS tariff contexts are independent integers, each notified under its own
            // property name.
            if (_contexteTarifairePs == value)
            {
                return;
            }

            _contexteTarifairePs = value;
            RaisePropertyChanged(nameof(ContexteTarifairePS));
        }
    }

    /// <summary>
    ///     Contexte Tarifaire
    /// </summary>
    public int ContexteTarifaireBS
    {
        get => _contexteTarifaireBs;
        set
        {
            if (_contexteTarifaireBs == value)
            {
                return;
            }

            _contexteTarifaireBs = value;
            RaisePropertyChanged(nameof(ContexteTarifaireBS));
        }
    }

    /// <summary>
    ///     Abattement IK
    /// </summary>
    public int TauxAbattementIkInfirmer
    {
        get => _tauxAbattementIkInfirmer;
        set
        {
            if (_tauxAbattementIkInfirmer == value)
            {
                return;
            }

            _tauxAbattementIkInfirmer = value;
            RaisePropertyChanged(nameof(TauxAbattementIkInfirmer));
        }
    }

    /// <summary>
    ///     Contexte CO
    /// </summary>
    public int ContexteCOx
    {
        get => _contexteCox;
        set
        {
            if (_contexteCox == value)
            {
                return;
            }

            _contexteCox = value;
            RaisePropertyChanged(nameof(ContexteCOx));
        }
    }

    /// <summary>
    ///     Grille Tarifaire
    /// </summary>
    public int GrilleTarifaire
    {
        get => _grilleTarifaire;
        set
        {
            if (_grilleTarifaire == value)
            {
                return;
            }

            _grilleTarifaire = value;
            RaisePropertyChanged(nameof(GrilleTarifaire));
        }
    }

    /// <summary>
    ///     Force la compatibilité entre code prestation et le code exécutant. REQUIERT EN CAS D'ERREUR (code 90001 : Le
    ///     professionnel executant salarié ne peut pas faire cet acte sur cette prestation)
    /// </summary>
    public int IndicateurForcageCompatibiliteCodePrestation
    {
        get => _indicateurForcageCompatibiliteCodePrestation;
        set
        {
            // Both forcing indicators are plain integers defaulting to 0, and nothing in this
            // class limits them to particular values.
            if (_indicateurForcageCompatibiliteCodePrestation == value)
            {
                return;
            }

            _indicateurForcageCompatibiliteCodePrestation = value;
            RaisePropertyChanged(nameof(IndicateurForcageCompatibiliteCodePrestation));
        }
    }

    /// <summary>
    ///     Force de code prestation spécifiée. REQUIERT EN CAS D'ERREUR (code 90021 : Code prestation inconnu)
    /// </summary>
    public int IndicateurForcageCodePrestation
    {
        get => _indicateurForcageCodePrestation;
        set
        {
            if (_indicateurForcageCodePrestation == value)
            {
                return;
            }

            _indicateurForcageCodePrestation = value;
            RaisePropertyChanged(nameof(IndicateurForcageCodePrestation));
        }
    }

    /// <summary>
    ///     Lieu d'exécution de la prestation.
    /// </summary>
    public IpLieuExecutionPrestation Lieu
    {
        get => _lieuExecutionPrestation;
        set
        {
            // Equality comes from IpLieuExecutionPrestation's own Equals. If that is reference
            // equality, replacing the place with an equal copy still raises PropertyChanged.
            if (Equals(_lieuExecutionPrestation, value))
            {
                return;
            }

            _lieuExecutionPrestation = value;
            RaisePropertyChanged(nameof(Lieu));
        }
    }
}
