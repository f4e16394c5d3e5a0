/*
 * Holds one care beneficiary read either from a Vitale card or from an ADRi rights response, and
 * turns that data into billing blocks, rights text, a specific situation and complementary-cover
 * details. The card constructor copies the card blocks, sets Medium to VitaleCard, derives the
 * rights text and mutuelle display data, then runs the AMO rights build, the complementary-cover
 * build, the specific-situation build and the Alsace-Moselle check, in that order. The public ADRi
 * overload of Bs20InformationsDroitsAmo stores the response, switches Medium to ADRi and rebuilds
 * the AMO blocks from it. Most later steps switch on Medium to choose which source to read, and
 * they pass results to each other through the properties they set. Every setter raises
 * PropertyChanged only when the value really changes, and the properties marked with JsonProperty
 * are serialized under short keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using Mobile.Core.Views;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Billing.Enums;
using LannoTix.Core.Models.Billing.Facturation.BeneficiaireDeSoins;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.TLSi;
using Newtonsoft.Json;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Beneficiary;
using Calnotia.Billing.Models.Enums;
using Calnotia.Billing.RG;

namespace LannoTix.Core.ViewModels.Billing
{
    /// <summary>
    /// Every setter below follows one pattern: return early when the new value equals the stored
    /// one, otherwise store it and raise PropertyChanged through RaisePropertyChanged, so bindings
    /// refresh only on real changes. List properties compare through Equals, which for List is
    /// reference equality, so adding or removing items in the current list raises nothing; only
    /// assigning a different list notifies.
    /// </summary>
    internal class BeneficiaireViewModel : PropertyNotification
    {
        private List<string> _errors;
        /// <summary>
        /// Last ADRi rights response. The ADRi branches of the later methods follow
        /// InfoADRi.Droits.Reponse without null checks, so those branches need this set and Medium
        /// set to ADRi together.
        /// </summary>
        private ADRiDroitsResponse _infoADRi;
        private List<PatientBeneficiaireViewModel> _patients;
        private bool _isSelected;
        private bool _hasMutuelle;
        private bool _hasComplementaires;
        private string _identificationMutuelle;
        private bool _garantiesEffectives;
        private List<string> _droitsMutuelle;
        /// <summary>
        /// Selects the data source for every Medium switch: VitaleCard makes the decision methods
        /// read VitaleBeneficiaire and VitaleDonneesAssure, ADRi makes them read the stored
        /// response, and any other value makes most of those switches do nothing.
        /// </summary>
        private VitaleMedium _medium;
        private string _droitAmoString;
        private string _adriDroitAmoString;
        private bool _alsaceMoselleIndicator;
        /// <summary>
        /// Passed into BsBeneficiaireDeSoins by the card build; no method of this class assigns it,
        /// so it holds whatever a caller or the JSON reader set, otherwise 0.
        /// </summary>
        private int _birthDateCentury;
        private string _codeServiceAmo;
        private string _identifiantContratSpecifique;
        /// <summary>
        /// Starts at the enum default and moves only in SetSituationSpecifique; the C2S sub-case
        /// below is written as a side effect of IsC2S.
        /// </summary>
        private SituationSpecifique _situationSpecifique;
        private SituationSpecifiqueC2S _situationSpecifiqueC2S;
        private bool _isSituationSpecifiqueDateSet;
        private DateTime _situationSpecifiqueStart;
        private DateTime _situationSpecifiqueEnd;
        private GestionMode _modeGestion;
        private BsBeneficiaireDeSoins _beneficiaireDeSoins;
        private BsAssure _assure;
        private BsAccidentDuTravail _organismeAmo;
        private List<BsAccidentDuTravail> _accidentsDuTravail;
        private BsServiceAmoFamille _serviceAmoFamille;
        private List<BsPeriodeDroitAmo> _periodeDroitAmo;
        private List<BsPeriodeCodeCouverture> _periodeCodeCouvertures;
        private BsSituationAdministrativeAmo _situationAdministrativeAmo;
        /// <summary>
        /// Nullable so that an instance that never went through the ADRi build is told apart from
        /// one that did; the ADRi build stamps it last.
        /// </summary>
        private DateTime? _adriLastRequestDate;
        private string _identifiantOrganismeComplementaireMutnum;
        private string _codeGarantiesEffectives;
        private string _codeIndicateurTraitementGU;
        private string _typeServiceAssociesGU;
        private string _identifiantOrganismeComplementaireGU;
        private string _codeAiguillageStsGU;
        /// <summary>
        /// The GU and GS dates stay at DateTime.MinValue, the default, until a parsed or
        /// service-supplied date is written.
        /// </summary>
        private DateTime _dateDebutGestionGU;
        private DateTime _dateFinGestionGU;
        private string _codeGarantiesComplementaireGU;
        private string _identifiantOrganismeComplementaireGS;
        private string _identifiantAdherent;
        private string _identifiantAssure;
        private int _codeIndicateurTraitementGS;
        private string _typeServiceAssociesGS;
        private string _servicesAssociesAuContrat;
        private string _codeAiguillageStsGS;
        private string _codeGarantiesComplementaireGS;
        private string _codeRoutage;
        private string _identifiantHote;
        private string _nomDeDomaine;
        private string _typeConvention;
        private string _codeCritereSecondaire;
        private DateTime _dateDebutGestionGS;
        private DateTime _dateFinGestionGS;

        /// <summary>
        /// Leaves every property at its default; the four get-only card blocks stay null, so the
        /// card branches of the decision methods have nothing to read on such an instance.
        /// </summary>
        public BeneficiaireViewModel()
        {
        }

        /// <summary>
        /// Both arguments are dereferenced below (vitaleCard directly, vitaleBeneficiaire when
        /// testing Mutuelle), so neither may be null.
        /// </summary>
        public BeneficiaireViewModel(
            VitaleCard vitaleCard,
            VitaleBeneficiaire vitaleBeneficiaire)
        {
            // These get-only card blocks can be assigned only here; the private build methods read
            // them afterwards.
            VitaleDonneesAssure = vitaleCard.DonneesAssure;
            VitaleServiceAmoFamille = vitaleCard.ServiceAmoFamille;
            DonneesAt = vitaleCard.DonneesAt;
            VitaleBeneficiaire = vitaleBeneficiaire;
            // Set before the build calls below, because each of them switches on Medium to decide
            // which source it reads.
            Medium = VitaleMedium.VitaleCard;
            // Uses only the first AMO rights period on the card; when there is none, the
            // null-conditional chain passes null for the period together with the regime and
            // management code of the insured block.
            DroitAmoString = RgBeneficiaireDeSoins.DroitAmoString(
                vitaleBeneficiaire?.PeriodesDroitAmo
                    ?.FirstOrDefault()
                    ?.ToBillingDroitAmo(),
                VitaleDonneesAssure.CodeRegime,
                VitaleDonneesAssure.CodeGestion);
            // Set before SetMutuelleInfo, which returns immediately when HasMutuelle is false.
            HasMutuelle = vitaleBeneficiaire.Mutuelle != null;
            HasComplementaires = vitaleBeneficiaire.Complémentaire != null;
            SetMutuelleInfo(vitaleBeneficiaire);
            // The four steps share state through properties: Bs20 fills the Bs blocks, Bs21 picks
            // ModeGestion and fills the GU and GS fields, Bs22 fills CodeServiceAmo and
            // IdentifiantContratSpecifique and classifies the situation, and the last call reads
            // the coverage periods.
            Bs20InformationsDroitsAmo();
            Bs21InformationsComplémentaires();
            Bs22SituationSpecifique();
            SetAlsaceMoselleIndicator();
        }

        /// <summary>
        /// Card blocks captured by the card constructor; null on an instance made with the
        /// parameterless constructor.
        /// </summary>
        public VitaleDonneesAssure VitaleDonneesAssure { get; }

        public VitaleBeneficiaire VitaleBeneficiaire { get; }

        public VitaleServiceAMOFamille VitaleServiceAmoFamille { get; }

        public VitaleDonneesAT DonneesAt { get; }

        /// <summary>
        /// Replacing the list notifies; editing the current list in place does not, since the
        /// comparison is by reference.
        /// </summary>
        public List<string> Errors
        {
            get => _errors;
            set
            {
                if (Equals(_errors, value))
                {
                    return;
                }

                _errors = value;
                RaisePropertyChanged(nameof(Errors));
            }
        }

        /// <summary>
        /// Excluded from JSON, so an instance read back from JSON has no response here and its ADRi
        /// branches cannot run until the ADRi build is called again.
        /// </summary>
        [JsonIgnore]
        public ADRiDroitsResponse InfoADRi
        {
            get => _infoADRi;
            set
            {
                if (Equals(_infoADRi, value))
                {
                    return;
                }

                _infoADRi = value;
                RaisePropertyChanged(nameof(InfoADRi));
            }
        }

        /// <summary>
        /// The setter also raises HasPatient and PatientSectionTitle, because both are computed
        /// from this list and have no setter of their own to notify for them.
        /// </summary>
        public List<PatientBeneficiaireViewModel> Patients
        {
            get => _patients;
            set
            {
                if (Equals(_patients, value))
                {
                    return;
                }

                _patients = value;
                RaisePropertyChanged(nameof(HasPatient));
                RaisePropertyChanged(nameof(PatientSectionTitle));
                RaisePropertyChanged(nameof(Patients));
            }
        }

        /// <summary>
        /// False for a null list as well as an empty one: the null-conditional yields null, and
        /// null == true is false.
        /// </summary>
        public bool HasPatient => Patients?.Any() == true;

        /// <summary>
        /// Count &gt; 0 on a null list is a lifted comparison that yields false, so null and empty
        /// lists both give the singular title; one or more patients give the plural one.
        /// </summary>
        public string PatientSectionTitle => (Patients?.Count > 0
            ? "Fiches associées"
            : "Fiche associée");

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Written once by the card constructor from the presence of the card's mutuelle block.
        /// </summary>
        public bool HasMutuelle
        {
            get => _hasMutuelle;
            set
            {
                if (_hasMutuelle == value)
                {
                    return;
                }

                _hasMutuelle = value;
                RaisePropertyChanged(nameof(HasMutuelle));
            }
        }

        public bool HasComplementaires
        {
            get => _hasComplementaires;
            set
            {
                if (_hasComplementaires == value)
                {
                    return;
                }

                _hasComplementaires = value;
                RaisePropertyChanged(nameof(HasComplementaires));
            }
        }

        /// <summary>
        /// Compared ordinally, so a change of letter case alone counts as a change and notifies.
        /// </summary>
        public string IdentificationMutuelle
        {
            get => _identificationMutuelle;
            set
            {
                if (string.Equals(_identificationMutuelle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identificationMutuelle = value;
                RaisePropertyChanged(nameof(IdentificationMutuelle));
            }
        }

        public bool GarantiesEffectives
        {
            get => _garantiesEffectives;
            set
            {
                if (_garantiesEffectives == value)
                {
                    return;
                }

                _garantiesEffectives = value;
                RaisePropertyChanged(nameof(GarantiesEffectives));
            }
        }

        public List<string> DroitsMutuelle
        {
            get => _droitsMutuelle;
            set
            {
                if (Equals(_droitsMutuelle, value))
                {
                    return;
                }

                _droitsMutuelle = value;
                RaisePropertyChanged(nameof(DroitsMutuelle));
            }
        }

        /// <summary>
        /// Changing Medium does not rerun any derived step; the build methods read it only at the
        /// moment they run.
        /// </summary>
        public VitaleMedium Medium
        {
            get => _medium;
            set
            {
                if (_medium == value)
                {
                    return;
                }

                _medium = value;
                RaisePropertyChanged(nameof(Medium));
            }
        }

        /// <summary>
        /// Fills the mutuelle display fields from the card. When HasMutuelle is false nothing is
        /// written, so DroitsMutuelle stays null rather than empty in that case.
        /// </summary>
        private void SetMutuelleInfo(VitaleBeneficiaire vitaleBeneficiaire)
        {
            if (!HasMutuelle)
            {
                return;
            }

            IdentificationMutuelle = vitaleBeneficiaire.Mutuelle?.IdentificationMutuelle;
            // Only the exact string "O" counts as effective guarantees; any other value, or a null
            // mutuelle block, gives false.
            GarantiesEffectives = vitaleBeneficiaire.Mutuelle?.GarantiesEffectives == "O";
            // The property gets a new empty list once and is then filled in place; the Add calls
            // below raise no change notification, only this assignment does.
            DroitsMutuelle = [];
            // With no rights periods the list is left empty but non-null.
            if (vitaleBeneficiaire.PeriodesDroitMutuelle == null || !vitaleBeneficiaire.PeriodesDroitMutuelle.Any())
            {
                return;
            }

            foreach (VitalePeriodeDroitMutuelle periodeDroitMutuelle in vitaleBeneficiaire.PeriodesDroitMutuelle)
            {
                // A period whose start date does not parse through ToDateTime is skipped entirely,
                // even when its end date would parse.
                if (!periodeDroitMutuelle.DateDebutDroitMutuelle.ToDateTime(out DateTime startDateTimeMutuelle))
                {
                    continue;
                }

                // A parsable end date gives the text "du start au end", otherwise only "du start"
                // for an open period; dates are formatted as day, full month name and year in the
                // current culture.
                DroitsMutuelle.Add(periodeDroitMutuelle.DateFinDroitMutuelle.ToDateTime(out DateTime endDateTimeMutuelle)
                    ? $"du {startDateTimeMutuelle:d MMMM yyyy} au {endDateTimeMutuelle:d MMMM yyyy}"
                    : $"du {startDateTimeMutuelle:d MMMM yyyy}");
            }
        }

        /// <summary>
        /// Builds the usual name, then the family name only when it is non-empty and differs, then
        /// the first name. For NomUsuel "A", NomDeFamille "B", Prenom "C" the result is "A B C";
        /// with NomDeFamille "A" it becomes "A C".
        /// </summary>
        public override string ToString()
        {
            // Falls back to a fixed label when there is no card beneficiary or no identity, which
            // is the case for an instance filled only from ADRi.
            if (VitaleBeneficiaire?.Identite == null)
            {
                return "Bénéficiaire inconnu";
            }

            VitaleIdentite vitaleIdentite = VitaleBeneficiaire.Identite;
            string identity = vitaleIdentite.NomUsuel;
            // The != test on strings is ordinal and case-sensitive, so names differing only in
            // case are both printed.
            if (!string.IsNullOrEmpty(vitaleIdentite.NomDeFamille)
                && vitaleIdentite.NomUsuel != vitaleIdentite.NomDeFamille)
            {
                identity = identity + " " + vitaleIdentite.NomDeFamille;
            }

            return identity + " " + vitaleIdentite.Prenom;
        }

        /// <summary>
        /// Rights text derived from the card by the constructor; the ADRi build writes its own text
        /// to AdriDroitAmoString, so both can be present on the same instance.
        /// </summary>
        [JsonProperty(PropertyName = "b1")]
        public string DroitAmoString
        {
            get => _droitAmoString;
            set
            {
                if (string.Equals(_droitAmoString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _droitAmoString = value;
                RaisePropertyChanged(nameof(DroitAmoString));
            }
        }

        /// <summary>
        /// Returns a [DroitAmoString] generated from data coming from a [PeriodesDroitAmo] VITALE list.
        /// </summary>
        public string GetAmoString(List<VitalePeriodeDroitAmo> periodesDroitAmo)
        {
            // VitaleDonneesAssure is dereferenced when building the result, so this needs an
            // instance made by the card constructor.
            VitaleDonneesAssure vitaleDonneesAssure = VitaleDonneesAssure;
            // Takes the first AMO rights period of the card beneficiary; with no beneficiary or no
            // periods the chain yields null and null is handed on as the period.
            VitalePeriodeDroitAmo periodeDroitAmo = VitaleBeneficiaire?.PeriodesDroitAmo?.FirstOrDefault();

            // Returns the text computed from the same inputs the constructor uses, without storing
            // it; DroitAmoString is not changed.
            return RgBeneficiaireDeSoins.DroitAmoString(
                periodeDroitAmo?.ToBillingDroitAmo(),
                vitaleDonneesAssure.CodeRegime,
                vitaleDonneesAssure.CodeGestion);
        }


        /// <summary>
        /// Written only by the ADRi build, from the first converted AMO period, the AMO organism
        /// regime and the insured's management code.
        /// </summary>
        [JsonProperty(PropertyName = "b2")]
        public string AdriDroitAmoString
        {
            get => _adriDroitAmoString;
            set
            {
                if (string.Equals(_adriDroitAmoString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _adriDroitAmoString = value;
                RaisePropertyChanged(nameof(AdriDroitAmoString));
            }
        }

        /// <summary>
        /// Written only when SetAlsaceMoselleIndicator finds a coverage period and a usable result;
        /// otherwise it keeps its previous value, false on a new instance.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public bool AlsaceMoselleIndicator
        {
            get => _alsaceMoselleIndicator;
            set
            {
                if (_alsaceMoselleIndicator == value)
                {
                    return;
                }

                _alsaceMoselleIndicator = value;
                RaisePropertyChanged(nameof(AlsaceMoselleIndicator));
            }
        }

        [JsonProperty(PropertyName = "d")]
        public int BirthDateCentury
        {
            get => _birthDateCentury;
            set
            {
                if (_birthDateCentury == value)
                {
                    return;
                }

                _birthDateCentury = value;
                RaisePropertyChanged(nameof(BirthDateCentury));
            }
        }

        /// <summary>
        /// Private setter, filled only by Bs22SituationSpecifique: the decimal text of the card's
        /// service-code enum value, or the ADRi situation code as received. It is null when the
        /// card reports PasDeServiceAMOSpécifique or when Medium is neither source.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public string CodeServiceAmo
        {
            get => _codeServiceAmo;
            private set
            {
                if (string.Equals(_codeServiceAmo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeServiceAmo = value;
                RaisePropertyChanged(nameof(CodeServiceAmo));
            }
        }

        /// <summary>
        /// Compared against fixed contract codes by IsC2S, IsSortantC2S, IsAME and the two C2S mode
        /// methods; it comes from the card mutuelle identification or from the ADRi GU organism
        /// identifier.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public string IdentifiantContratSpecifique
        {
            get => _identifiantContratSpecifique;
            private set
            {
                if (string.Equals(_identifiantContratSpecifique, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantContratSpecifique = value;
                RaisePropertyChanged(nameof(IdentifiantContratSpecifique));
            }
        }

        /// <summary>
        /// Result of SetSituationSpecifique; Bs21InformationsComplémentaires switches on it to pick
        /// ModeGestion.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public SituationSpecifique SituationSpecifique
        {
            get => _situationSpecifique;
            private set
            {
                if (_situationSpecifique == value)
                {
                    return;
                }

                _situationSpecifique = value;
                RaisePropertyChanged(nameof(SituationSpecifique));
            }
        }

        /// <summary>
        /// Written only inside IsC2S, as a side effect of a positive match; no method of this class
        /// resets it, so a non-C2S run leaves any earlier value in place.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public SituationSpecifiqueC2S SituationSpecifiqueC2S
        {
            get => _situationSpecifiqueC2S;
            private set
            {
                if (_situationSpecifiqueC2S == value)
                {
                    return;
                }

                _situationSpecifiqueC2S = value;
                RaisePropertyChanged(nameof(SituationSpecifiqueC2S));
            }
        }

        /// <summary>
        /// On the card, true as soon as either AMO date parses; on ADRi, true only when the service
        /// flags both situation dates as specified.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public bool IsSituationSpecifiqueDateSet
        {
            get => _isSituationSpecifiqueDateSet;
            private set
            {
                if (_isSituationSpecifiqueDateSet == value)
                {
                    return;
                }

                _isSituationSpecifiqueDateSet = value;
                RaisePropertyChanged(nameof(IsSituationSpecifiqueDateSet));
            }
        }

        /// <summary>
        /// DateTime.Equals compares ticks only and ignores Kind, so a value that differs from the
        /// stored one only by Kind does not notify.
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public DateTime SituationSpecifiqueStart
        {
            get => _situationSpecifiqueStart;
            private set
            {
                if (DateTime.Equals(_situationSpecifiqueStart, value))
                {
                    return;
                }

                _situationSpecifiqueStart = value;
                RaisePropertyChanged(nameof(SituationSpecifiqueStart));
            }
        }

        [JsonProperty(PropertyName = "k")]
        public DateTime SituationSpecifiqueEnd
        {
            get => _situationSpecifiqueEnd;
            private set
            {
                if (DateTime.Equals(_situationSpecifiqueEnd, value))
                {
                    return;
                }

                _situationSpecifiqueEnd = value;
                RaisePropertyChanged(nameof(SituationSpecifiqueEnd));
            }
        }

        /// <summary>
        /// Unique, Separee or None, as chosen by Bs21InformationsComplémentaires from the specific
        /// situation and the contract blocks.
        /// </summary>
        [JsonProperty(PropertyName = "l")]
        public GestionMode ModeGestion
        {
            get => _modeGestion;
            set
            {
                if (_modeGestion == value)
                {
                    return;
                }

                _modeGestion = value;
                RaisePropertyChanged(nameof(ModeGestion));
            }
        }

        /// <summary>
        /// The Bs blocks from here to SituationAdministrativeAmo are built by either overload of
        /// Bs20InformationsDroitsAmo; the ADRi overload overwrites only the blocks its response
        /// provides.
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public BsBeneficiaireDeSoins BeneficiaireDeSoins
        {
            get => _beneficiaireDeSoins;
            set
            {
                if (Equals(_beneficiaireDeSoins, value))
                {
                    return;
                }

                _beneficiaireDeSoins = value;
                RaisePropertyChanged(nameof(BeneficiaireDeSoins));
            }
        }

        [JsonProperty(PropertyName = "n")]
        public BsAssure Assure
        {
            get => _assure;
            set
            {
                if (Equals(_assure, value))
                {
                    return;
                }

                _assure = value;
                RaisePropertyChanged(nameof(Assure));
            }
        }

        /// <summary>
        /// Provides CodeRegime for the ADRi rights text; set from the card insured block or from
        /// the ADRi AMO organism.
        /// </summary>
        [JsonProperty(PropertyName = "o")]
        public BsAccidentDuTravail OrganismeAmo
        {
            get => _organismeAmo;
            set
            {
                if (Equals(_organismeAmo, value))
                {
                    return;
                }

                _organismeAmo = value;
                RaisePropertyChanged(nameof(OrganismeAmo));
            }
        }

        [JsonProperty(PropertyName = "p")]
        public List<BsAccidentDuTravail> AccidentsDuTravail
        {
            get => _accidentsDuTravail;
            set
            {
                if (Equals(_accidentsDuTravail, value))
                {
                    return;
                }

                _accidentsDuTravail = value;
                RaisePropertyChanged(nameof(AccidentsDuTravail));
            }
        }

        [JsonProperty(PropertyName = "q")]
        public BsServiceAmoFamille ServiceAmoFamille
        {
            get => _serviceAmoFamille;
            set
            {
                if (Equals(_serviceAmoFamille, value))
                {
                    return;
                }

                _serviceAmoFamille = value;
                RaisePropertyChanged(nameof(ServiceAmoFamille));
            }
        }

        [JsonProperty(PropertyName = "r")]
        public List<BsPeriodeDroitAmo> PeriodeDroitAmo
        {
            get => _periodeDroitAmo;
            set
            {
                if (Equals(_periodeDroitAmo, value))
                {
                    return;
                }

                _periodeDroitAmo = value;
                RaisePropertyChanged(nameof(PeriodeDroitAmo));
            }
        }

        [JsonProperty(PropertyName = "s")]
        public List<BsPeriodeCodeCouverture> PeriodeCodeCouvertures
        {
            get => _periodeCodeCouvertures;
            set
            {
                if (Equals(_periodeCodeCouvertures, value))
                {
                    return;
                }

                _periodeCodeCouvertures = value;
                RaisePropertyChanged(nameof(PeriodeCodeCouvertures));
            }
        }

        [JsonProperty(PropertyName = "t")]
        public BsSituationAdministrativeAmo SituationAdministrativeAmo
        {
            get => _situationAdministrativeAmo;
            set
            {
                if (Equals(_situationAdministrativeAmo, value))
                {
                    return;
                }

                _situationAdministrativeAmo = value;
                RaisePropertyChanged(nameof(SituationAdministrativeAmo));
            }
        }

        /// <summary>
        /// Equals on the nullable values treats two nulls as equal, so clearing an already-null
        /// date raises nothing.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public DateTime? ADRiLastRequestDate
        {
            get => _adriLastRequestDate;
            set
            {
                if (Equals(_adriLastRequestDate, value))
                {
                    return;
                }

                _adriLastRequestDate = value;
                RaisePropertyChanged(nameof(ADRiLastRequestDate));
            }
        }

        /// <summary>
        /// The GU fields from here to CodeGarantiesComplementaireGU are written by
        /// SetGestionUniqueInfo from the card mutuelle or from the ADRi GU contract.
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public string IdentifiantOrganismeComplementaireMUTNUM
        {
            get => _identifiantOrganismeComplementaireMutnum;
            set
            {
                if (string.Equals(_identifiantOrganismeComplementaireMutnum, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantOrganismeComplementaireMutnum = value;
                RaisePropertyChanged(nameof(IdentifiantOrganismeComplementaireMUTNUM));
            }
        }

        [JsonProperty(PropertyName = "w")]
        public string CodeGarantiesEffectives
        {
            get => _codeGarantiesEffectives;
            set
            {
                if (string.Equals(_codeGarantiesEffectives, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeGarantiesEffectives = value;
                RaisePropertyChanged(nameof(CodeGarantiesEffectives));
            }
        }

        [JsonProperty(PropertyName = "x")]
        public string CodeIndicateurTraitementGU
        {
            get => _codeIndicateurTraitementGU;
            set
            {
                if (string.Equals(_codeIndicateurTraitementGU, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeIndicateurTraitementGU = value;
                RaisePropertyChanged(nameof(CodeIndicateurTraitementGU));
            }
        }

        /// <summary>
        /// Only the exact value "7" lets SetIdentifiantOrganismeComplementaire write
        /// IdentifiantOrganismeComplementaireGU, so this must be assigned before that call.
        /// </summary>
        [JsonProperty(PropertyName = "y")]
        public string TypeServiceAssociesGU
        {
            get => _typeServiceAssociesGU;
            set
            {
                if (string.Equals(_typeServiceAssociesGU, value, StringComparison.Ordinal))
                {
                    return;
                }

                _typeServiceAssociesGU = value;
                RaisePropertyChanged(nameof(TypeServiceAssociesGU));
            }
        }

        /// <summary>
        /// Written only through SetIdentifiantOrganismeComplementaire, so it stays null unless
        /// TypeServiceAssociesGU is "7" and services text was supplied.
        /// </summary>
        [JsonProperty(PropertyName = "z")]
        public string IdentifiantOrganismeComplementaireGU
        {
            get => _identifiantOrganismeComplementaireGU;
            set
            {
                if (string.Equals(_identifiantOrganismeComplementaireGU, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantOrganismeComplementaireGU = value;
                RaisePropertyChanged(nameof(IdentifiantOrganismeComplementaireGU));
            }
        }

        [JsonProperty(PropertyName = "aa")]
        public string CodeAiguillageStsGU
        {
            get => _codeAiguillageStsGU;
            set
            {
                if (string.Equals(_codeAiguillageStsGU, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeAiguillageStsGU = value;
                RaisePropertyChanged(nameof(CodeAiguillageStsGU));
            }
        }

        /// <summary>
        /// Earliest parsable start among the card mutuelle periods, or the ADRi GU period start;
        /// DateTime.MinValue when nothing was found.
        /// </summary>
        [JsonProperty(PropertyName = "ab")]
        public DateTime DateDebutGestionGU
        {
            get => _dateDebutGestionGU;
            set
            {
                if (DateTime.Equals(_dateDebutGestionGU, value))
                {
                    return;
                }

                _dateDebutGestionGU = value;
                RaisePropertyChanged(nameof(DateDebutGestionGU));
            }
        }

        /// <summary>
        /// Latest parsable end among the card mutuelle periods, or the ADRi GU period end;
        /// DateTime.MinValue when nothing was found.
        /// </summary>
        [JsonProperty(PropertyName = "ac")]
        public DateTime DateFinGestionGU
        {
            get => _dateFinGestionGU;
            set
            {
                if (DateTime.Equals(_dateFinGestionGU, value))
                {
                    return;
                }

                _dateFinGestionGU = value;
                RaisePropertyChanged(nameof(DateFinGestionGU));
            }
        }

        [JsonProperty(PropertyName = "ad")]
        public string CodeGarantiesComplementaireGU
        {
            get => _codeGarantiesComplementaireGU;
            set
            {
                if (string.Equals(_codeGarantiesComplementaireGU, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeGarantiesComplementaireGU = value;
                RaisePropertyChanged(nameof(CodeGarantiesComplementaireGU));
            }
        }

        /// <summary>
        /// The GS fields from here to DateFinGestionGS are written by SetGestionSepareeInfo, from
        /// the card Complémentaire and RUF blocks only, whichever Medium is set.
        /// </summary>
        [JsonProperty(PropertyName = "ae")]
        public string IdentifiantOrganismeComplementaireGS
        {
            get => _identifiantOrganismeComplementaireGS;
            set
            {
                if (string.Equals(_identifiantOrganismeComplementaireGS, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantOrganismeComplementaireGS = value;
                RaisePropertyChanged(nameof(IdentifiantOrganismeComplementaireGS));
            }
        }

        [JsonProperty(PropertyName = "af")]
        public string IdentifiantAdherent
        {
            get => _identifiantAdherent;
            set
            {
                if (string.Equals(_identifiantAdherent, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantAdherent = value;
                RaisePropertyChanged(nameof(IdentifiantAdherent));
            }
        }

        /// <summary>
        /// Reset to null each time a card complementary block is read; no other method writes it.
        /// </summary>
        [JsonProperty(PropertyName = "ag")]
        public string IdentifiantAssure
        {
            get => _identifiantAssure;
            set
            {
                if (string.Equals(_identifiantAssure, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantAssure = value;
                RaisePropertyChanged(nameof(IdentifiantAssure));
            }
        }

        [JsonProperty(PropertyName = "ah")]
        public int CodeIndicateurTraitementGS
        {
            get => _codeIndicateurTraitementGS;
            set
            {
                if (_codeIndicateurTraitementGS == value)
                {
                    return;
                }

                _codeIndicateurTraitementGS = value;
                RaisePropertyChanged(nameof(CodeIndicateurTraitementGS));
            }
        }

        [JsonProperty(PropertyName = "ai")]
        public string TypeServiceAssociesGS
        {
            get => _typeServiceAssociesGS;
            set
            {
                if (string.Equals(_typeServiceAssociesGS, value, StringComparison.Ordinal))
                {
                    return;
                }

                _typeServiceAssociesGS = value;
                RaisePropertyChanged(nameof(TypeServiceAssociesGS));
            }
        }

        [JsonProperty(PropertyName = "aj")]
        public string ServicesAssociesAuContrat
        {
            get => _servicesAssociesAuContrat;
            set
            {
                if (string.Equals(_servicesAssociesAuContrat, value, StringComparison.Ordinal))
                {
                    return;
                }

                _servicesAssociesAuContrat = value;
                RaisePropertyChanged(nameof(ServicesAssociesAuContrat));
            }
        }

        [JsonProperty(PropertyName = "ak")]
        public string CodeAiguillageStsGS
        {
            get => _codeAiguillageStsGS;
            set
            {
                if (string.Equals(_codeAiguillageStsGS, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeAiguillageStsGS = value;
                RaisePropertyChanged(nameof(CodeAiguillageStsGS));
            }
        }

        [JsonProperty(PropertyName = "al")]
        public string CodeGarantiesComplementaireGS
        {
            get => _codeGarantiesComplementaireGS;
            set
            {
                if (string.Equals(_codeGarantiesComplementaireGS, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeGarantiesComplementaireGS = value;
                RaisePropertyChanged(nameof(CodeGarantiesComplementaireGS));
            }
        }

        [JsonProperty(PropertyName = "am")]
        public string CodeRoutage
        {
            get => _codeRoutage;
            set
            {
                if (string.Equals(_codeRoutage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeRoutage = value;
                RaisePropertyChanged(nameof(CodeRoutage));
            }
        }

        [JsonProperty(PropertyName = "an")]
        public string IdentifiantHote
        {
            get => _identifiantHote;
            set
            {
                if (string.Equals(_identifiantHote, value, StringComparison.Ordinal))
                {
                    return;
                }

                _identifiantHote = value;
                RaisePropertyChanged(nameof(IdentifiantHote));
            }
        }

        [JsonProperty(PropertyName = "ao")]
        public string NomDeDomaine
        {
            get => _nomDeDomaine;
            set
            {
                if (string.Equals(_nomDeDomaine, value, StringComparison.Ordinal))
                {
                    return;
                }

                _nomDeDomaine = value;
                RaisePropertyChanged(nameof(NomDeDomaine));
            }
        }

        [JsonProperty(PropertyName = "ap")]
        public string TypeConvention
        {
            get => _typeConvention;
            set
            {
                if (string.Equals(_typeConvention, value, StringComparison.Ordinal))
                {
                    return;
                }

                _typeConvention = value;
                RaisePropertyChanged(nameof(TypeConvention));
            }
        }

        /// <summary>
        /// Like IdentifiantAssure, cleared to null whenever a card complementary block is read.
        /// </summary>
        [JsonProperty(PropertyName = "aq")]
        public string CodeCritereSecondaire
        {
            get => _codeCritereSecondaire;
            set
            {
                if (string.Equals(_codeCritereSecondaire, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeCritereSecondaire = value;
                RaisePropertyChanged(nameof(CodeCritereSecondaire));
            }
        }

        /// <summary>
        /// Written only when the card validity start parses; an unparsable date leaves the previous
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "ar")]
        public DateTime DateDebutGestionGS
        {
            get => _dateDebutGestionGS;
            set
            {
                if (DateTime.Equals(_dateDebutGestionGS, value))
                {
                    return;
                }

                _dateDebutGestionGS = value;
                RaisePropertyChanged(nameof(DateDebutGestionGS));
            }
        }

        /// <summary>
        /// Written only when the card validity end parses; an unparsable date leaves the previous
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "as")]
        public DateTime DateFinGestionGS
        {
            get => _dateFinGestionGS;
            set
            {
                if (DateTime.Equals(_dateFinGestionGS, value))
                {
                    return;
                }

                _dateFinGestionGS = value;
                RaisePropertyChanged(nameof(DateFinGestionGS));
            }
        }

        /// <summary>
        /// Card side of the AMO rights build. VitaleBeneficiaire and its Identite are dereferenced
        /// without checks, while the insured and family blocks are optional and their Bs properties
        /// are simply left as they were when the block is absent.
        /// </summary>
        private void Bs20InformationsDroitsAmo()
        {
            VitaleBeneficiaire vitaleBeneficiaire = VitaleBeneficiaire;

            // Passes BirthDateCentury as it stands when this runs.
            BeneficiaireDeSoins = new BsBeneficiaireDeSoins(vitaleBeneficiaire.Identite, BirthDateCentury);
            if (VitaleDonneesAssure is not null)
            {
                Assure = new BsAssure(VitaleDonneesAssure);
                OrganismeAmo = new BsAccidentDuTravail(VitaleDonneesAssure);
            }

            // Assigned unconditionally, so the list is whatever ToOrganismeAmoAt returns for the
            // card's work-accident data, even when DonneesAt is null.
            AccidentsDuTravail = BsAccidentDuTravail.ToOrganismeAmoAt(DonneesAt);

            if (VitaleServiceAmoFamille is not null)
            {
                ServiceAmoFamille = new BsServiceAmoFamille(VitaleServiceAmoFamille);
            }

            // Each converter turns the card period list into its billing list; the coverage
            // periods use the converter of the same name on BsPeriodeCodeCouverture.
            PeriodeDroitAmo =
                BsPeriodeDroitAmo.ToBsPeriodeDroitAmo(vitaleBeneficiaire.PeriodesDroitAmo);
            PeriodeCodeCouvertures =
                BsPeriodeCodeCouverture.ToBsPeriodeDroitAmo(vitaleBeneficiaire.PeriodesCodeCouverture);
            SituationAdministrativeAmo = new BsSituationAdministrativeAmo(vitaleBeneficiaire.Identite);
        }

        /// <summary>
        /// ADRi side of the AMO rights build. It stores the response and switches Medium first, so
        /// later Medium-driven calls read the response; Droits.Reponse.BeneficiaireDeSoins must be
        /// present. Blocks missing from the response keep whatever the card build left in them. It
        /// does not rerun Bs21, Bs22 or the Alsace-Moselle check; of these only
        /// SetAlsaceMoselleIndicator is public and can be called afterwards.
        /// </summary>
        public void Bs20InformationsDroitsAmo(ADRiDroitsResponse adriDroitsResponse)
        {
            InfoADRi = adriDroitsResponse;
            Medium = VitaleMedium.ADRi;
            AdriServiceReference.BeneficiaireDeSoins_SE_INFO_ADR beneficiaireDeSoinsSeInfoAdr =
                adriDroitsResponse.Droits.Reponse.BeneficiaireDeSoins;

            BeneficiaireDeSoins = new BsBeneficiaireDeSoins(beneficiaireDeSoinsSeInfoAdr);

            // Assure, OrganismeAmo and ServiceAmoFamille all hang under the insured block, so a
            // response without it leaves all three unchanged.
            if (beneficiaireDeSoinsSeInfoAdr.Assure is not null)
            {
                _ = beneficiaireDeSoinsSeInfoAdr.Assure.OrganismeAMO;
                Assure = new BsAssure(beneficiaireDeSoinsSeInfoAdr.Assure);

                if (beneficiaireDeSoinsSeInfoAdr.Assure.OrganismeAMO is not null)
                {
                    OrganismeAmo = new BsAccidentDuTravail(beneficiaireDeSoinsSeInfoAdr.Assure.OrganismeAMO);
                }

                if (beneficiaireDeSoinsSeInfoAdr.Assure.ServiceAMOFamille is not null)
                {
                    ServiceAmoFamille =
                        new BsServiceAmoFamille(beneficiaireDeSoinsSeInfoAdr.Assure.ServiceAMOFamille);
                }
            }

            // Always reassigned, from the whole beneficiary block rather than from the insured
            // block.
            AccidentsDuTravail = BsAccidentDuTravail.ToOrganismeAmoAt(beneficiaireDeSoinsSeInfoAdr);

            // PeriodeDroitAmo is assigned before the rights text below, which reads its first
            // entry.
            PeriodeDroitAmo =
                BsPeriodeDroitAmo.ToBsPeriodeDroitAmo(beneficiaireDeSoinsSeInfoAdr.PeriodesDroitsAMO);
            PeriodeCodeCouvertures =
                BsPeriodeCodeCouverture.ToBsPeriodeDroitAmo(beneficiaireDeSoinsSeInfoAdr
                    .PeriodesDeCodeCouverture);
            // The rights text is built as the card's DroitAmoString, from the first AMO rights period
            // and the regime and management code the service answered.
            AdriDroitAmoString = RgBeneficiaireDeSoins.DroitAmoString(
                PeriodeDroitAmo?.Select(x => new BillingDroitAmo { DateDebutAmo = x.DateDebut, DateFinAmo = x.DateFin })
                    .FirstOrDefault(),
                OrganismeAmo?.CodeRegime,
                Assure?.CodeGestionAM);

            // Only overwritten when the response carries an administrative-situation block.
            if (beneficiaireDeSoinsSeInfoAdr.SituationAdministrativeAMO is not null)
            {
                SituationAdministrativeAmo = new BsSituationAdministrativeAmo(beneficiaireDeSoinsSeInfoAdr
                    .SituationAdministrativeAMO);
            }

            // The timestamp comes from the IDateTimeService resolved through MobileUnity, so the
            // clock used is whatever that container provides.
            ADRiLastRequestDate = MobileUnity.Resolve<IDateTimeService>().Now;
        }

        /// <summary>
        /// Derives AlsaceMoselleIndicator from the situation code of the first coverage period of
        /// the current source and reports whether it wrote it. It returns false and leaves the
        /// indicator unchanged when there is no period, when the ADRi rule gives no result, or when
        /// Medium is neither VitaleCard nor ADRi. Only the first period is examined, whatever the
        /// later ones hold.
        /// </summary>
        public bool SetAlsaceMoselleIndicator()
        {
            switch (Medium)
            {
                case VitaleMedium.VitaleCard:
                {
                    List<VitalePeriodeCodeCouverture> periodeCodeCouvertures =
                        VitaleBeneficiaire.PeriodesCodeCouverture;
                    // A null or empty list fails this test, since Any on null is skipped by the
                    // null-conditional and null != true holds.
                    if (periodeCodeCouvertures?.Any() != true)
                    {
                        return false;
                    }

                    AlsaceMoselleIndicator =
                        RgBeneficiaireDeSoins.SetAlsaceMoselleIndicator(periodeCodeCouvertures.First().CodeSituation);
                    return true;
                }
                case VitaleMedium.ADRi:
                {
                    AdriServiceReference.PeriodesDeDroitsCouverture_SE_INFO_ADR[] periodesDeCodeCouverture =
                        InfoADRi.Droits.Reponse.BeneficiaireDeSoins.PeriodesDeCodeCouverture;
                    if (periodesDeCodeCouverture is null || !periodesDeCodeCouverture.Any())
                    {
                        return false;
                    }

                    // The ADRi situation code yields a nullable result; null means the rule could
                    // not decide, which is reported as false.
                    bool? alsaceMoselleIndicatorStringResult =
                        RgBeneficiaireDeSoins.SetAlsaceMoselleIndicator(periodesDeCodeCouverture.First().CodeSituation);

                    if (!alsaceMoselleIndicatorStringResult.HasValue)
                    {
                        return false;
                    }

                    AlsaceMoselleIndicator = alsaceMoselleIndicatorStringResult.Value;
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Chooses ModeGestion from SituationSpecifique, then fills the single-management (GU) and
        /// separate-management (GS) fields. The GU and GS steps run whatever mode was chosen, so
        /// both sets can end up filled. It reads SituationSpecifique, CodeServiceAmo and
        /// IdentifiantContratSpecifique as they stand when it is called.
        /// </summary>
        private void Bs21InformationsComplémentaires()
        {
            switch (SituationSpecifique)
            {
                case SituationSpecifique.C2S:
                    ModeGestion = ModeGestionC2S(VitaleBeneficiaire);
                    break;
                case SituationSpecifique.SortantC2S:
                    ModeGestion = ModeGestionSortantC2S(VitaleBeneficiaire);
                    break;
                case SituationSpecifique.AME:
                    // AME gives single management directly, without looking at any contract block.
                    ModeGestion = GestionMode.Unique;
                    break;
                default:
                    // Outside the specific cases, ADRi looks for a GU contract in the response and
                    // otherwise falls back to the card rules; every other Medium uses the card
                    // rules.
                    ModeGestion = Medium == VitaleMedium.ADRi
                        ? ModeGestionDefaultADRi(InfoADRi.Droits, VitaleBeneficiaire)
                        : ModeGestionDefaultVitaleCard(VitaleBeneficiaire);
                    break;
            }

            SetGestionUniqueInfo();
            SetGestionSepareeInfo();
        }

        /// <summary>
        /// Collects the service code and contract identifier from the current source, then
        /// classifies the situation. Both start as null, so a Medium other than the two handled
        /// leaves both properties null before classification.
        /// </summary>
        private void Bs22SituationSpecifique()
        {
            string codeServiceAmoString = null;
            string identifiantContratSpecifiqueString = null;

            switch (Medium)
            {
                case VitaleMedium.VitaleCard:

                    VitaleBeneficiaire vitaleBeneficiaire = VitaleBeneficiaire;

                    // The code is kept as the decimal text of the enum value, so an enum value of
                    // 10 becomes "10", the text IsSortantC2S and ModeGestionSortantC2S test for.
                    if (vitaleBeneficiaire.Identite.CodeServiceAmo is not Models.Billing.FSVData.Enums.CodeServiceAmoBeneficiaire.PasDeServiceAMOSpécifique)
                    {
                        codeServiceAmoString =
                            ((int)vitaleBeneficiaire.Identite.CodeServiceAmo).ToString();
                    }

                    // Null when the card has no mutuelle block.
                    identifiantContratSpecifiqueString = vitaleBeneficiaire.Mutuelle?.IdentificationMutuelle;
                    break;
                case VitaleMedium.ADRi:
                    AdriServiceReference.BeneficiaireDeSoins_SE_INFO_ADR beneficiaireDeSoins =
                        InfoADRi.Droits.Reponse.BeneficiaireDeSoins;
                    // On ADRi the situation code is used as the service code as is; null when the
                    // response has no situation block.
                    codeServiceAmoString = beneficiaireDeSoins.SituationParticuliere?.CodeSituationParticuliere;
                    identifiantContratSpecifiqueString = beneficiaireDeSoins.OrganismeComplementaire
                        ?.ContratComplementaireEnGU
                        ?.IdentifiantdeOrganismecomplementaireGU;
                    break;
            }

            // Both properties are assigned before SetSituationSpecifique, whose checks read them.
            CodeServiceAmo = codeServiceAmoString;
            IdentifiantContratSpecifique = identifiantContratSpecifiqueString;
            SetSituationSpecifique();
        }

        /// <summary>
        /// Sets the modality of the Gestion, based on the fields collected in the SetSituationSpecifique method.
        /// </summary>
        private GestionMode ModeGestionC2S(VitaleBeneficiaire beneficiaire)
        {
            // Returns the mode rather than setting it. The service code is checked first; a code
            // other than "1", "2" or "3" falls through to the contract code. Example: code "3"
            // gives Separee with a card Complémentaire block and None without; code "7" with
            // contract "99999997" gives Unique.
            if (!string.IsNullOrEmpty(CodeServiceAmo))
            {
                switch (CodeServiceAmo)
                {
                    case "1":
                    case "2":
                        return GestionMode.Unique;
                    case "3":
                        return beneficiaire.Complémentaire == null ? GestionMode.None : GestionMode.Separee;
                }
            }

            // Reached only when the service code is empty or matched no case; "88888888" and any
            // unlisted contract both end as None.
            if (!string.IsNullOrEmpty(IdentifiantContratSpecifique))
            {
                switch (IdentifiantContratSpecifique)
                {
                    case "99999997":
                        return GestionMode.Unique;
                    case "88888888":
                        return GestionMode.None;
                }
            }

            return GestionMode.None;
        }

        /// <summary>
        /// Sets the modality of the Gestion, based on the fields collected in the SetSituationSpecifique method.
        /// </summary>
        private GestionMode ModeGestionSortantC2S(VitaleBeneficiaire beneficiaire)
        {
            // Only service code "10" can give a mode other than None here, so a sortant case
            // recognised through contract "55555551" alone returns None. With code "10", a
            // non-empty contract other than "55555551" gives Unique; no contract, or "55555551",
            // gives Separee when the card has a Complémentaire block and None otherwise.
            if (!string.IsNullOrEmpty(CodeServiceAmo) && CodeServiceAmo == "10")
            {
                return !string.IsNullOrEmpty(IdentifiantContratSpecifique)
                       && IdentifiantContratSpecifique != "55555551"
                    ? GestionMode.Unique
                    : !HasZoneAMC(beneficiaire)
                        ? GestionMode.None
                        : GestionMode.Separee;
            }

            return GestionMode.None;
        }

        /// <summary>
        /// A mutuelle block with at least one rights period wins over a complementary block; a
        /// mutuelle without periods is ignored and the complementary test decides.
        /// </summary>
        private static GestionMode ModeGestionDefaultVitaleCard(VitaleBeneficiaire beneficiaire)
        {
            if (beneficiaire.Mutuelle != null && beneficiaire.PeriodesDroitMutuelle?.Any() == true)
            {
                return GestionMode.Unique;
            }

            if (beneficiaire.Complémentaire != null)
            {
                return GestionMode.Separee;
            }

            return GestionMode.None;
        }

        /// <summary>
        /// The presence of a GU contract in the response alone gives Unique; otherwise the card
        /// rules apply when a card beneficiary exists, and None when it does not.
        /// </summary>
        private static GestionMode ModeGestionDefaultADRi(
            AdriServiceReference.acquerirLesDroitsResponse droitsResponse,
            VitaleBeneficiaire beneficiaire)
        {
            return droitsResponse.Reponse.BeneficiaireDeSoins?.OrganismeComplementaire?.ContratComplementaireEnGU !=
                   null
                ? GestionMode.Unique
                : beneficiaire != null
                    ? ModeGestionDefaultVitaleCard(beneficiaire)
                    : GestionMode.None;
        }

        /// <summary>
        /// Fills the GU fields from the card mutuelle or the ADRi GU contract. Each field is
        /// written only when its source block exists, so absent blocks leave earlier values in
        /// place; other media write nothing.
        /// </summary>
        private void SetGestionUniqueInfo()
        {
            switch (Medium)
            {
                case VitaleMedium.VitaleCard:
                {
                    if (VitaleBeneficiaire.Mutuelle != null)
                    {
                        IdentifiantOrganismeComplementaireMUTNUM = VitaleBeneficiaire.Mutuelle.IdentificationMutuelle;
                        CodeGarantiesEffectives = VitaleBeneficiaire.Mutuelle.GarantiesEffectives;
                        CodeIndicateurTraitementGU = VitaleBeneficiaire.Mutuelle.IndicateurTraitementMutuelle;
                        // TypeServiceAssociesGU is taken from the same mutuelle field as
                        // CodeIndicateurTraitementGU, so on the card both GU fields hold the same
                        // text.
                        TypeServiceAssociesGU = VitaleBeneficiaire.Mutuelle.IndicateurTraitementMutuelle;
                        CodeAiguillageStsGU = VitaleBeneficiaire.Mutuelle.CodeAiguillageSts;
                        // Called after TypeServiceAssociesGU is written, because it returns
                        // without effect unless that field is "7".
                        SetIdentifiantOrganismeComplementaire(VitaleBeneficiaire.Mutuelle.ServicesAssociesAuContrat);
                    }

                    if (VitaleBeneficiaire.PeriodesDroitMutuelle is { } periodesDroitMutuelle &&
                        periodesDroitMutuelle.Any())
                    {
                        // Unparsable start dates become null and are filtered out. The sequence is
                        // deferred, so Any and Min below each run the parsing again. Example:
                        // starts parsing to dates d1 and d2 with d1 earlier, plus one unparsable,
                        // give d1.
                        IEnumerable<DateTime?> minDates = periodesDroitMutuelle
                            .Select(x => x.DateDebutDroitMutuelle.ToDateTime(out DateTime startDate)
                                ? (DateTime?)startDate
                                : null)
                            .Where(x => x.HasValue);

                        IEnumerable<DateTime?> maxDates = periodesDroitMutuelle
                            .Select(x => x.DateFinDroitMutuelle.ToDateTime(out DateTime endDate)
                                ? (DateTime?)endDate
                                : null)
                            .Where(x => x.HasValue);

                        // With no parsable start at all the start stays DateTime.MinValue.
                        DateDebutGestionGU =
                            minDates.Any() ? minDates.Min(x => x) ?? default(DateTime) : default(DateTime);

                        // Latest parsable end, or DateTime.MinValue when none parses; an open
                        // period without an end does not count.
                        DateFinGestionGU = maxDates.Any() ? maxDates.Max(x => x) ?? default(DateTime) : default(DateTime);
                    }

                    // Written only when the card carries a RUF block; otherwise the previous value
                    // stays.
                    if (VitaleBeneficiaire.RufComplémentaire != null)
                    {
                        CodeGarantiesComplementaireGU = VitaleBeneficiaire.RufComplémentaire.DonneesRuf;
                    }

                    break;
                }
                case VitaleMedium.ADRi:
                    AdriServiceReference.ContratComplementaireEnGU_SE_INFO_ADR contratComplementaireEnGU =
                        InfoADRi.Droits.Reponse.BeneficiaireDeSoins.OrganismeComplementaire?.ContratComplementaireEnGU;
                    // Without a GU contract in the response, no GU field is touched on the ADRi
                    // path.
                    if (contratComplementaireEnGU != null)
                    {
                        IdentifiantOrganismeComplementaireMUTNUM =
                            contratComplementaireEnGU.IdentifiantdeOrganismecomplementaireGU;
                        CodeGarantiesEffectives = contratComplementaireEnGU.CodeGarantiesEffectives;
                        CodeIndicateurTraitementGU = contratComplementaireEnGU.CodeIndicateurdetraitementenGU;
                        TypeServiceAssociesGU = contratComplementaireEnGU.TypedeServiceAssocieContratenGU;
                        CodeAiguillageStsGU = contratComplementaireEnGU.CodeAiguillageSTSenGU;
                        // Runs after TypeServiceAssociesGU is written, which it checks for "7".
                        SetIdentifiantOrganismeComplementaire(
                            contratComplementaireEnGU.IdentifiantdeOrganismeComplementaire);
                        AdriServiceReference.PeriodesDeDroitsEnGU_SE_INFO_ADR periodesDeDroits =
                            contratComplementaireEnGU.PeriodesDeDroitsEnGU;
                        // The service supplies typed dates, so no parsing is needed; without a
                        // periods block the dates keep their earlier values.
                        if (periodesDeDroits != null)
                        {
                            DateDebutGestionGU = periodesDeDroits.DatedeDebutdesdroitsGU;
                            DateFinGestionGU = periodesDeDroits.DatedeFindesdroitsGU;
                        }

                        // The null-conditional writes null when the contract has no guarantees
                        // block, replacing any earlier value.
                        CodeGarantiesComplementaireGU = contratComplementaireEnGU
                            .GarantiesComplementairesEnGU
                            ?.CodeGarantiesComplementairesenGU;
                    }

                    break;
            }
        }

        /// <summary>
        /// Fills the GS fields from the card beneficiary's Complémentaire and RUF blocks. ADRi and
        /// VitaleCard share this branch and both read card data, so an instance without a card
        /// beneficiary gets no GS data; other media write nothing.
        /// </summary>
        private void SetGestionSepareeInfo()
        {
            switch (Medium)
            {
                case VitaleMedium.ADRi:
                case VitaleMedium.VitaleCard:
                {
                    VitaleBeneficiaire beneficiaire = VitaleBeneficiaire;

                    if (beneficiaire != null)
                    {
                        VitaleDonneesComplementaires complementaire = beneficiaire.Complémentaire;
                        if (complementaire != null)
                        {
                            IdentifiantOrganismeComplementaireGS = complementaire.NumeroDeComplementaireB2;
                            IdentifiantAdherent = complementaire.NumeroAdherentAMC;
                            // This field and CodeCritereSecondaire are cleared to null rather than
                            // copied from the block.
                            IdentifiantAssure = null;
                            CodeIndicateurTraitementGS = complementaire.IndicateurdeTraitementAMC;
                            TypeServiceAssociesGS = complementaire.TypeServicesAssocies;
                            ServicesAssociesAuContrat = complementaire.ServicesAssociesAuContrat;
                            CodeAiguillageStsGS = complementaire.CodeAiguillageSTS;
                            CodeRoutage = complementaire.CodeRoutageAMC;
                            IdentifiantHote = complementaire.IdentifiantHote;
                            NomDeDomaine = complementaire.NomDomaineAMC;
                            TypeConvention = complementaire.NumeroDeComplementaireEdi;
                            CodeCritereSecondaire = null;
                            // Each validity date is written only when it parses through
                            // ToDateTime; the two are handled independently.
                            if (complementaire.DateDebutValidite.ToDateTime(out DateTime startDate))
                            {
                                DateDebutGestionGS = startDate;
                            }

                            if (complementaire.DateFinValidite.ToDateTime(out DateTime endDate))
                            {
                                DateFinGestionGS = endDate;
                            }
                        }

                        // The RUF block is read even when there is no complementary block.
                        VitaleDonneesRufComplementaires rufComplementaire = beneficiaire.RufComplémentaire;
                        if (rufComplementaire != null)
                        {
                            CodeGarantiesComplementaireGS = rufComplementaire.DonneesRuf;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Affecte l’id d’organisme complémentaire avec les 10 premiers caractère de ServicesAssociesAuContrat
        /// </summary>
        private bool SetIdentifiantOrganismeComplementaire(string servicesAssociesAuContrat)
        {
            // Returns false and leaves IdentifiantOrganismeComplementaireGU unchanged unless
            // TypeServiceAssociesGU is exactly "7" and the input is non-empty. Otherwise it keeps
            // at most the first 10 characters: a 14-character input keeps its first 10, a
            // 6-character input is kept whole.
            if (TypeServiceAssociesGU != "7" || string.IsNullOrEmpty(servicesAssociesAuContrat))
            {
                return false;
            }

            IdentifiantOrganismeComplementaireGU = servicesAssociesAuContrat.Length >= 10
                ? servicesAssociesAuContrat.Substring(0, 10)
                : servicesAssociesAuContrat;

            return true;
        }

        /// <summary>
        /// The migrant test runs first and any later match overwrites it, so C2S, sortant C2S and
        /// AME, in that priority, win over the migrant case. When nothing matches,
        /// SituationSpecifique keeps its previous value. IsC2S also writes SituationSpecifiqueC2S,
        /// so it must keep running before the other tests.
        /// </summary>
        private void SetSituationSpecifique()
        {
            if (IsAutreSituationMigrant())
            {
                SituationSpecifique = SituationSpecifique.AutreSituationDeMigrant;
            }

            if (IsC2S())
            {
                SituationSpecifique = SituationSpecifique.C2S;
            }
            else if (IsSortantC2S())
            {
                SituationSpecifique = SituationSpecifique.SortantC2S;
            }
            else if (IsAME())
            {
                SituationSpecifique = SituationSpecifique.AME;
            }

            // Runs whatever the outcome; it returns at once when the situation is still None.
            SetSituationSpecifiqueDates();
        }

        /// <summary>
        /// Maps service codes "1", "2" and "3", then contract codes "99999997" and "88888888", to a
        /// C2S sub-case and returns true on the first match. For "3" and "88888888" the sub-case
        /// depends on a card Complémentaire block, so on ADRi it is always the attestation variant.
        /// </summary>
        private bool IsC2S()
        {
            if (!string.IsNullOrEmpty(CodeServiceAmo))
            {
                switch (CodeServiceAmo)
                {
                    case "1":
                        SituationSpecifiqueC2S = SituationSpecifiqueC2S.C2SGereParAMO;
                        return true;
                    case "2":
                        SituationSpecifiqueC2S = SituationSpecifiqueC2S.C2SGereParAMCGestionUnique;
                        return true;
                    case "3":
                        SituationSpecifiqueC2S =
                            Medium == VitaleMedium.VitaleCard && VitaleBeneficiaire.Complémentaire != null
                                ? SituationSpecifiqueC2S.C2SGereParAMCDirect
                                : SituationSpecifiqueC2S.C2SGereParAMCAttestationComplementaireDirect;
                        return true;
                }
            }

            // Checked only when the service code is empty or matched none of the cases above.
            if (!string.IsNullOrEmpty(IdentifiantContratSpecifique))
            {
                switch (IdentifiantContratSpecifique)
                {
                    case "99999997":
                        SituationSpecifiqueC2S = SituationSpecifiqueC2S.C2SGereParAMO;
                        return true;
                    case "88888888":
                        SituationSpecifiqueC2S =
                            Medium == VitaleMedium.VitaleCard && VitaleBeneficiaire.Complémentaire != null
                                ? SituationSpecifiqueC2S.C2SGereParAMCDirect
                                : SituationSpecifiqueC2S.C2SGereParAMCAttestationComplementaireDirect;
                        return true;
                }
            }

            // No match leaves SituationSpecifiqueC2S as it was.
            return false;
        }

        private bool IsSortantC2S()
        {
            // && binds tighter than ||, so this is true for service code "10" or for contract
            // "55555551", either one alone.
            return !string.IsNullOrEmpty(CodeServiceAmo) && CodeServiceAmo == "10"
                   || !string.IsNullOrEmpty(IdentifiantContratSpecifique) &&
                   IdentifiantContratSpecifique == "55555551";
        }

        private bool IsAME()
        {
            // Only ADRi can yield AME; the same contract code read from a card is ignored.
            return Medium == VitaleMedium.ADRi
                   && !string.IsNullOrEmpty(IdentifiantContratSpecifique)
                   && IdentifiantContratSpecifique == "75500025";
        }

        private bool IsAutreSituationMigrant()
        {
            // The sentinel 9999 never equals 1, so an unknown Medium or an ADRi regime that does
            // not parse gives false. On ADRi, a regime "01" parses to 1, and with management
            // office "70" the result is true. The ADRi chain assumes the insured and AMO organism
            // blocks are present.
            int regimeRegularDeRattachement = 9999;
            string caisseRegularDeRattachement = null;

            switch (Medium)
            {
                case VitaleMedium.VitaleCard:
                    // On the card the regime enum is compared through its integer value.
                    regimeRegularDeRattachement = (int)VitaleDonneesAssure.CodeRegime;
                    caisseRegularDeRattachement = VitaleDonneesAssure.CodeGestion;
                    break;
                case VitaleMedium.ADRi:
                    if (int.TryParse(InfoADRi.Droits.Reponse
                        .BeneficiaireDeSoins
                        .Assure
                        .OrganismeAMO
                        .CodeRegime, out int codeRegime))
                    {
                        regimeRegularDeRattachement = codeRegime;
                    }

                    caisseRegularDeRattachement = InfoADRi.Droits.Reponse
                        .BeneficiaireDeSoins
                        .Assure
                        .OrganismeAMO
                        .CodeCaisseGestionnaire;
                    break;
            }

            return regimeRegularDeRattachement == 1 && caisseRegularDeRattachement == "70";
        }

        /// <summary>
        /// Records the dates of the specific situation once one was found.
        /// </summary>
        private void SetSituationSpecifiqueDates()
        {
            if (SituationSpecifique == SituationSpecifique.None)
            {
                return;
            }

            switch (Medium)
            {
                case VitaleMedium.VitaleCard:
                    VitaleIdentite identite = VitaleBeneficiaire.Identite;
                    // Each card date is parsed independently; either one parsing sets the flag, so
                    // one date can be set while the other stays at its previous value.
                    if (identite.DateDebutAmo.ToDateTime(out DateTime beginDate))
                    {
                        IsSituationSpecifiqueDateSet = true;
                        SituationSpecifiqueStart = beginDate;
                    }

                    if (identite.DateFinAmo.ToDateTime(out DateTime endDate))
                    {
                        IsSituationSpecifiqueDateSet = true;
                        SituationSpecifiqueEnd = endDate;
                    }

                    break;
                case VitaleMedium.ADRi:
                    AdriServiceReference.SituationParticuliere_SE_INFO_ADR situationParticuliere =
                        InfoADRi.Droits.Reponse.BeneficiaireDeSoins.SituationParticuliere;

                    // On ADRi both dates are assigned whatever their specified flags say, and the
                    // flag holds only when both are specified; the situation block must exist
                    // here.
                    SituationSpecifiqueStart = situationParticuliere.DatedeDebutdelaSituationParticuliere;
                    SituationSpecifiqueEnd = situationParticuliere.DatedeFindelaSituationParticuliere;
                    IsSituationSpecifiqueDateSet = situationParticuliere.DatedeDebutdelaSituationParticuliereSpecified
                                                   && situationParticuliere
                                                       .DatedeFindelaSituationParticuliereSpecified;
                    break;
            }
        }

        /// <summary>
        /// On va programmatiquement test pour correspondre avec les choses définis dans l’oranigramme dans ED. Pour
        /// cela on va regarder la valeur en sortie de la dernière requète vers IdADroits pour savoir s'il y a un objet
        /// ContratComplementaireEnGU pour ADRi et PeriodesDroitMutuelle pour Vitale Card. Et pour pour le contrat
        /// spécifique C2S/C2C on va utiliser l’identification de contrat spécifique dans Situation Particulière pour
        /// ADRi et dans PeriodesDroitMutuelle pour Vitale Card.
        /// </summary>
        private bool HasZoneMutuelle(
            VitaleMedium medium,
            VitaleBeneficiaire beneficiaire,
            ADRiDroitsResponse adriDroitsResponse)
        {
            // Card: a mutuelle block with at least one rights period, the same test
            // ModeGestionDefaultVitaleCard uses first. ADRi: a GU contract in the response, the
            // same test ModeGestionDefaultADRi uses. Any other medium gives false.
            switch (medium)
            {
                case VitaleMedium.VitaleCard:
                    return beneficiaire.Mutuelle != null && beneficiaire.PeriodesDroitMutuelle?.Any() == true;
                case VitaleMedium.ADRi:
                    return
                        adriDroitsResponse.Droits.Reponse.BeneficiaireDeSoins?.OrganismeComplementaire?
                            .ContratComplementaireEnGU != null;
            }

            return false;
        }

        /// <summary>
        /// On va programmatiquement test pour correspondre avec les choses définis dans l’oranigramme dans ED. Pour
        /// cela on va regarder la valeur en sortie de la dernière requète vers IdADroits pour savoir s'il y a un objet
        /// Complémentaire pour ADRi et Complémentaire pour Vitale Card. Et pour pour le contrat spécifique C2S / C2C
        /// on va utiliser l’identification de contrat spécifique dans Situation Particulière pour ADRi et dans
        /// Complémentaire pour Vitale Card.
        /// </summary>
        private bool HasZoneAMC(VitaleBeneficiaire beneficiaire)
        {
            // Null-safe on the beneficiary itself; only the card complementary block is checked,
            // so an instance without a card beneficiary always gives false.
            return beneficiaire?.Complémentaire != null;
        }
    }
}
