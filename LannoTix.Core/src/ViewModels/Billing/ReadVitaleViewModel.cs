/*
 * Drives the patient-identification step before billing, reading either a Vitale card behind an
 * identified CPS or, with no card, a manual ADRi rights request, through a state held in
 * VitaleState. Card events from the base class re-run InitializeVitaleCard, which checks the USB
 * readers' cards and either starts ReadVitale, asks for the CPS password or picks a screen.
 * ReadVitale reads the card off the main thread, builds Beneficiaires, matches them with patient
 * records in SetPatients and then calls Next to advance the state. The ADRi calls, ReadCPS and
 * SetSituation all use _cpsCard, so InitializeVitaleCard or ReadVitale must have set it first.
 * CreateNewPatient and DissociatePatient change links through the beneficiary web service, refresh
 * the repository and rerun SetPatients, and CanGoToBilling decides whether the flow may leave this
 * screen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Billing;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.TLSi;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services.Billing;
using LannoTix.Core.ViewModels;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Beneficiary;
using Calnotia.Billing.Models.Enums;
using CardType = LannoTix.Core.Models.Billing.USB.CardType;

namespace LannoTix.Core.ViewModels.Billing
{
    /// <summary>
    /// Builds on ReadCPSViewModel, whose password, CPS state and ReadCPS/SetSituation overloads
    /// taking a reader are reused here with the reader this class has chosen.
    /// </summary>
    internal class ReadVitaleViewModel : ReadCPSViewModel
    {
        /// <summary>
        /// The reader holding the identified CPS, or an undefined card waiting for its password; it
        /// stays null until InitializeVitaleCard or ReadVitale finds one.
        /// </summary>
        private CardReaderInfo _cpsCard;
        private ReadVitaleState _vitaleState;
        private List<BeneficiaireViewModel> _beneficiaires;
        private VitaleCard _vitaleCard;
        private BeneficiaireViewModel _selectedBeneficiaire;
        private bool _isReadingVitaleError;
        private ADRiRequestInfo _adRiRequestInfo;
        private bool _isBeneficiaryWorking;
        private bool _isAdriWorking;
        private string _adriErrorMessage;
        private string _bs02ShowBeneficiaryMessage;
        private string _goToBillingMessage;

        /// <summary>
        /// Manual ADRi path with no card: the request starts with birth rank 1 and the current date
        /// from the date service, and MediumSource is fixed to ADRi because it has no setter.
        /// </summary>
        public ReadVitaleViewModel()
        {
            AdRiRequestInfo = new ADRiRequestInfo
            {
                RangNaissance = 1,
                BirthDate = MobileUnity
                    .Resolve<IDateTimeService>()
                    .Now
            };
            MediumSource = VitaleMedium.ADRi;
        }

        /// <summary>
        /// Card path: the reader goes to the base class and MediumSource is fixed to VitaleCard,
        /// which is also the only case where CanContinueWithoutADRi is true.
        /// </summary>
        public ReadVitaleViewModel(CardReaderInfo card) : base(card)
        {
            MediumSource = VitaleMedium.VitaleCard;
        }


        public ReadVitaleState VitaleState
        {
            get => _vitaleState;
            // Private so that outside code changes the state through SetVitaleState; assigning an
            // equal value raises nothing.
            private set
            {
                if (_vitaleState == value) return;
                _vitaleState = value;
                RaisePropertyChanged(nameof(VitaleState));
            }
        }

        public List<BeneficiaireViewModel> Beneficiaires
        {
            get => _beneficiaires;
            set
            {
                if (Equals(_beneficiaires, value)) return;
                _beneficiaires = value;
                // ShouldSelectBeneficiary is computed from this list, so its change is raised too:
                // two beneficiaries make it true, one or a null list false.
                RaisePropertyChanged(nameof(ShouldSelectBeneficiary));
                RaisePropertyChanged(nameof(Beneficiaires));
            }
        }

        /// <summary>
        /// The null-conditional comparison gives false rather than throwing when the list is null.
        /// </summary>
        public bool ShouldSelectBeneficiary => Beneficiaires?.Count > 1;

        public bool CanContinueWithoutADRi => MediumSource == VitaleMedium.VitaleCard;

        public VitaleCard VitaleCard
        {
            get => _vitaleCard;
            set
            {
                if (Equals(_vitaleCard, value)) return;
                _vitaleCard = value;
                RaisePropertyChanged(nameof(VitaleCard));
            }
        }

        public BeneficiaireViewModel SelectedBeneficiaire
        {
            get => _selectedBeneficiaire;
            set
            {
                if (Equals(_selectedBeneficiaire, value)) return;
                _selectedBeneficiaire = value;
                RaisePropertyChanged(nameof(SelectedBeneficiaire));
            }
        }

        public VitaleMedium MediumSource { get; }

        public bool IsReadingVitaleError
        {
            get => _isReadingVitaleError;
            set
            {
                if (_isReadingVitaleError == value) return;
                _isReadingVitaleError = value;
                RaisePropertyChanged(nameof(IsReadingVitaleError));
            }
        }

        public ADRiRequestInfo AdRiRequestInfo
        {
            get => _adRiRequestInfo;
            set
            {
                if (Equals(_adRiRequestInfo, value)) return;
                _adRiRequestInfo = value;
                RaisePropertyChanged(nameof(AdRiRequestInfo));
            }
        }

        public bool IsBeneficiaryWorking
        {
            get => _isBeneficiaryWorking;
            set
            {
                if (_isBeneficiaryWorking == value) return;
                _isBeneficiaryWorking = value;
                RaisePropertyChanged(nameof(IsBeneficiaryWorking));
            }
        }

        public bool IsAdriWorking
        {
            get => _isAdriWorking;
            set
            {
                if (_isAdriWorking == value) return;
                _isAdriWorking = value;
                RaisePropertyChanged(nameof(IsAdriWorking));
            }
        }

        public string AdriErrorMessage
        {
            get => _adriErrorMessage;
            set
            {
                // Ordinal comparison, so messages that differ only by letter case still raise a
                // change.
                if (string.Equals(_adriErrorMessage, value, StringComparison.Ordinal)) return;
                _adriErrorMessage = value;
                RaisePropertyChanged(nameof(AdriErrorMessage));
            }
        }

        public string Bs02ShowBeneficiaryMessage
        {
            get => _bs02ShowBeneficiaryMessage;
            set
            {
                if (string.Equals(_bs02ShowBeneficiaryMessage, value, StringComparison.Ordinal)) return;
                _bs02ShowBeneficiaryMessage = value;
                RaisePropertyChanged(nameof(Bs02ShowBeneficiaryMessage));
            }
        }

        public string GoToBillingMessage
        {
            get => _goToBillingMessage;
            set
            {
                if (string.Equals(_goToBillingMessage, value, StringComparison.Ordinal)) return;
                _goToBillingMessage = value;
                RaisePropertyChanged(nameof(GoToBillingMessage));
            }
        }

        /// <summary>
        /// A CPS, Vitale or undefined card leaving, or an undefined or Vitale card arriving,
        /// re-runs the whole reader check; any other event completes at once with no change.
        /// </summary>
        protected override Task CardEvent(CardEventInfo e)
        {
            if (e.OldCardType == CardType.CPS ||
                e.OldCardType == CardType.Vitale ||
                e.OldCardType == CardType.Undefined ||
                e.CardReaderInfo?.CardType == CardType.Undefined ||
                e.CardReaderInfo?.CardType == CardType.Vitale)
            {
                return InitializeVitaleCard();
            }

            return Task.CompletedTask;
        }

        public async Task InitializeVitaleCard()
        {
            ErrorMessage = null;
            var cards = UsbMonitor.CardReaderInfos;

            // Once a beneficiary is on screen (Bs02), card changes no longer reset the flow; only
            // the error message is cleared.
            if (VitaleState == ReadVitaleState.Bs02ShowBeneficiaryInfo)
                return;


            // In card mode with no Vitale card in any reader, both screens fall back to NoCard and
            // the typed password is dropped; an empty reader list lands here too, since All is
            // true on an empty sequence.
            if (cards.All(x => x.CardType != CardType.Vitale) &&
                MediumSource == VitaleMedium.VitaleCard)
            {
                Password = null;
                SetCpsState(ReadCpsState.NoCard);
                SetVitaleState(ReadVitaleState.NoCard);
                return;
            }


            // An identified CPS starts the Vitale read only in card mode; in ADRi mode it is kept
            // as _cpsCard for the service calls.
            _cpsCard = cards.FirstOrDefault(x => x.CardType == CardType.CPS);
            if (_cpsCard != null && MediumSource == VitaleMedium.VitaleCard)
            {
                await ReadVitale(_cpsCard);
                return;
            }

            // An undefined card is handled as a locked CPS: the password is asked for, and the
            // first such reader becomes the one ReadCPS unlocks.
            if (cards.Any(x => x.CardType == CardType.Undefined))
            {
                SetCpsState(ReadCpsState.EnterPassword);
                SetVitaleState(ReadVitaleState.ReadCPS);
                _cpsCard = cards.First(x => x.CardType == CardType.Undefined);
                return;
            }


            // ADRi mode with no locked card goes to the manual request form.
            if (MediumSource == VitaleMedium.ADRi)
            {
                SetVitaleState(ReadVitaleState.Bs05AdriManualRequest);
                return;
            }


            // Reached only in card mode when a Vitale card is present but neither an identified
            // CPS nor an undefined card is.
            Password = null;
            SetCpsState(ReadCpsState.NoCard);
            SetVitaleState(ReadVitaleState.NoCard);
        }

        /// <summary>
        /// The setter runs on the calling thread, which inside ReadVitale is a worker thread; the
        /// second raise on the main thread always fires, even when the value was unchanged and the
        /// setter raised nothing.
        /// </summary>
        public void SetVitaleState(ReadVitaleState state)
        {
            VitaleState = state;
            App.InvokeInMainThread(
                () => { RaisePropertyChanged(() => VitaleState); });
        }

        /// <summary>
        /// Unlocks the reader chosen by InitializeVitaleCard, not one given by the caller.
        /// </summary>
        public override Task<bool> ReadCPS()
        {
            return ReadCPS(_cpsCard);
        }

        public override bool SetSituation(SituationPS situationPs)
        {
            return SetSituation(_cpsCard, situationPs);
        }

        /// <summary>
        /// Re-scans the readers for an identified CPS; without one only the error message is set
        /// and the state is left as it was.
        /// </summary>
        public async Task ReadVitale()
        {
            var cards = UsbMonitor.CardReaderInfos;
            _cpsCard = cards.FirstOrDefault(x => x.CardType == CardType.CPS);
            if (_cpsCard != null)
            {
                await ReadVitale(_cpsCard);
            }
            else
            {
                ErrorMessage = "Veuillez insérer une CPS";
            }
        }

        /// <summary>
        /// The state moves to Bs01 before the read so that Next, called on success, goes on from
        /// Bs01; IsBusy is cleared in finally even when the read or the patient lookup throws.
        /// </summary>
        private async Task ReadVitale(CardReaderInfo cps)
        {
            try
            {
                IsBusy = true;
                IsReadingVitaleError = false;
                ErrorMessage = null;
                SetVitaleState(ReadVitaleState.Bs01ReadingVitale);
                BusyMessage = "Lecture de la carte vitale...";

                // The card read and repository lookup run on a worker thread; values the screen
                // shows, such as Card, InfoPS and VitaleCard, are set through
                // App.InvokeInMainThread.
                await Task.Run(async () =>
                {
                    var vitaleService = MobileUnity.Resolve<IVitaleService>();
                    var now = MobileUnity.Resolve<IDateTimeService>().Now;
                    // The read uses the CPS practitioner code and the current time; on failure the
                    // service's ErrorCode.Diagnostic becomes the message.
                    var success = vitaleService.TryReadVitaleCard(cps.CodePraticien, now, out var infoVitale);
                    if (success)
                    {
                        Beneficiaires = infoVitale.Beneficiaires
                            .Select(x => new BeneficiaireViewModel(infoVitale, x))
                            .ToList();
                        // Matching runs before the main-thread block, so each beneficiary already
                        // has its Patients and IsSelected when the list is raised.
                        await SetPatients(infoVitale.DonneesAssure.NumeroNationalImmatriculation);
                        App.InvokeInMainThread(() =>
                        {
                            Card.SetInfoVitale(infoVitale);
                            // The CPS may have been unlocked on its own page: billing takes its
                            // data from here.
                            InfoPS = cps.InfoPS;
                            // Beneficiaires was assigned on the worker thread, so its change is
                            // raised again here on the main thread.
                            RaisePropertyChanged(() => Beneficiaires);
                            // A single beneficiary is preselected; with several none is, and Next
                            // leads to Bs03 so the user picks one.
                            if (Beneficiaires.Count == 1) SelectedBeneficiaire = Beneficiaires.First();
                            VitaleCard = infoVitale;
                        });

                        // The state is still Bs01 here, so Next chooses Bs03 for more than one
                        // beneficiary and Bs02 otherwise.
                        Next();
                    }
                    else
                    {
                        // A failed read keeps the Bs01 state, sets IsReadingVitaleError and clears
                        // the typed password.
                        IsReadingVitaleError = true;
                        Password = null;
                        App.InvokeInMainThread(() => { ErrorMessage = vitaleService.ErrorCode.Diagnostic; });
                    }
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads every patient stored under the insured's NIR, then for each beneficiary keeps
        /// those with the same birth rank and exact birth date, sorted by last then first name; for
        /// example a beneficiary of rank 1 matches a patient of rank 1 born that day, not a twin of
        /// rank 2.
        /// </summary>
        private async Task SetPatients(string nir)
        {
            var patients = await MobileUnity.Resolve<PatientRepository>().AllByNirAssure(nir);
            // When no patient record carries this NIR, every beneficiary ends up with an empty
            // patient list and is no longer selected.
            Bs02ShowBeneficiaryMessage = null;
            foreach (var beneficiaireViewModel in Beneficiaires)
            {
                var beneficiaire = beneficiaireViewModel.VitaleBeneficiaire.Identite;
                // An unreadable birth date gives the beneficiary no patients and one error line,
                // and leaves its IsSelected as it was.
                if (!beneficiaire.DateNaissance.ToDateTime(out var birthDate))
                {
                    beneficiaireViewModel.Patients = new List<PatientBeneficiaireViewModel>();
                    beneficiaireViewModel.Errors = new List<string>
                    {
                        "La date de naissance est invalide : " + beneficiaire.DateNaissance
                    };
                    continue;
                }

                var patientsWithSameDate = patients.Where(x =>
                        x.RangNaissance == beneficiaire.RangNaissance && x.BirthDate.HasValue &&
                        x.BirthDate.Value == birthDate)
                    .OrderBy(x => x.LastName)
                    .ThenBy(x => x.FirstName)
                    .ToList();

                // Each matched patient receives this beneficiary's insured and beneficiary data
                // before being wrapped for display.
                patientsWithSameDate.ForEach(x =>
                    x.SetBeneficiaryInformation(beneficiaireViewModel.VitaleDonneesAssure,
                        beneficiaireViewModel.VitaleBeneficiaire));

                var patientsVm = patientsWithSameDate.Select(x => new PatientBeneficiaireViewModel(beneficiaireViewModel, x))
                    .ToList();
                beneficiaireViewModel.Patients = patientsVm;
                // A beneficiary is selected exactly when at least one patient matched.
                beneficiaireViewModel.IsSelected = patientsVm.Any();
            }
        }


        /// <summary>
        /// Returns false with no change when no beneficiary on the card in Card has the same raw
        /// birth date string; only that string is compared.
        /// </summary>
        public bool SetBeneficiaire(BeneficiaireViewModel beneficiaireVm)
        {
            var beneficiaire = beneficiaireVm.VitaleBeneficiaire;
            if (Card.VitaleCard.Beneficiaires
                .All(x => x.Identite.DateNaissance != beneficiaire.Identite.DateNaissance))
            {
                return false;
            }

            // On success the card's beneficiary is set, the selection is updated on the main
            // thread and Next advances from the current state.
            Card.SetBeneficiaire(beneficiaire);
            App.InvokeInMainThread(() =>
            {
                SelectedBeneficiaire = beneficiaireVm;
                RaisePropertyChanged(() => VitaleCard);
            });

            ErrorMessage = null;
            Next();
            return true;
        }

        /// <summary>
        /// Bs01 leads to Bs03 or Bs02 by beneficiary count, Bs03 to Bs02, and Bs02, Bs05, Bs20,
        /// Bs21 or Bs22 to Bs20 once the selected beneficiary has a patient; NoCard and ReadCPS
        /// stay as they are, and any other value throws.
        /// </summary>
        public void Next()
        {
            switch (VitaleState)
            {
                case ReadVitaleState.Bs01ReadingVitale:
                    SetVitaleState(Beneficiaires.Count > 1
                        ? ReadVitaleState.Bs03SelectBeneficiary
                        : ReadVitaleState.Bs02ShowBeneficiaryInfo);
                    break;

                case ReadVitaleState.Bs03SelectBeneficiary:
                    SetVitaleState(ReadVitaleState.Bs02ShowBeneficiaryInfo);
                    break;
                case ReadVitaleState.Bs02ShowBeneficiaryInfo:
                case ReadVitaleState.Bs05AdriManualRequest:
                case ReadVitaleState.Bs20IdentificationDroitAmo:
                case ReadVitaleState.Bs21SelectGestionMode:
                case ReadVitaleState.Bs22SituationSpecifique:
                    // A null or empty Patients list keeps the current state and shows the prompt;
                    // SelectedBeneficiaire must be set when one of these states is reached.
                    if (SelectedBeneficiaire.Patients?.Any() != true)
                    {
                        Bs02ShowBeneficiaryMessage = "Ajoutez ou créez une fiche patient";
                    }
                    else
                    {
                        Bs02ShowBeneficiaryMessage = null;
                        SetVitaleState(ReadVitaleState.Bs20IdentificationDroitAmo);
                    }

                    break;
                case ReadVitaleState.NoCard:
                case ReadVitaleState.ReadCPS:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rebuilds the request from the selected beneficiary's card data, replacing whatever was
        /// typed; IsAdriWorking is cleared in finally on every path.
        /// </summary>
        public async Task UpdateAdriInfo()
        {
            try
            {
                IsAdriWorking = true;
                AdRiRequestInfo = new ADRiRequestInfo(SelectedBeneficiaire.VitaleDonneesAssure, SelectedBeneficiaire.VitaleBeneficiaire);

                // A request that fails IsValid shows the manual form with a message and never
                // reaches the service.
                if (!AdRiRequestInfo.IsValid())
                {
                    SetVitaleState(ReadVitaleState.Bs05AdriManualRequest);
                    AdriErrorMessage = "Informations incorrectes pour la requête ADRi";
                    return;
                }

                await GetAdriInfo(false);
            }
            finally
            {
                IsAdriWorking = false;
            }
        }


        public async Task GetAdriInfo(bool next)
        {
            // When the beneficiary is the insured person, the insured's NIR and key are used, as
            // typed for this request.
            if (!AdRiRequestInfo.IsBeneficiaireDifferent)
            {
                AdRiRequestInfo.BeneficiaireNir = AdRiRequestInfo.AssureNir;
                AdRiRequestInfo.BeneficiaireCleNir = AdRiRequestInfo.AssureCleNir;
            }

            // Null means the service failed; the private overload has already set
            // AdriErrorMessage, and the manual form is shown so the request can be corrected.
            var adriDroits = await GetAdriInfo(_cpsCard.InfoPS, AdRiRequestInfo);
            if (adriDroits == null)
            {
                SetVitaleState(ReadVitaleState.Bs05AdriManualRequest);
                return;
            }

            // A manual request has no card beneficiary: the one typed is built from the request and
            // the answer, matched with its patient files and shown as after a card read (Bs02).
            if (SelectedBeneficiaire == null)
            {
                await SetAdriBeneficiaire(adriDroits.Droits.Reponse.BeneficiaireDeSoins);
                SelectedBeneficiaire.Bs20InformationsDroitsAmo(adriDroits);
                SetVitaleState(ReadVitaleState.Bs02ShowBeneficiaryInfo);
                return;
            }

            // With a card beneficiary the rights are attached to it, and the state advances only
            // when next is true, so UpdateAdriInfo keeps the current screen.
            SelectedBeneficiaire.Bs20InformationsDroitsAmo(adriDroits);
            if (next)
            {
                Next();
            }
        }

        private async Task SetAdriBeneficiaire(AdriServiceReference.BeneficiaireDeSoins_SE_INFO_ADR reponse)
        {
            var organismeAmo = reponse.Assure?.OrganismeAMO;
            // Builds a card with one beneficiary in memory: NIR, keys, birth date and rank come
            // from the typed request, names and codes from the answer, and a missing or
            // non-numeric code falls back to its type's default, for example 0 for a null
            // CodeCaisseGestionnaire.
            var vitaleCard = new VitaleCard
            {
                DonneesAssure = new VitaleDonneesAssure
                {
                    NumeroNationalImmatriculation = AdRiRequestInfo.AssureNir,
                    CleNir = AdRiRequestInfo.AssureCleNir,
                    CodeRegime = int.TryParse(organismeAmo?.CodeRegime, out var regime) ? (CodeRegime)regime : default,
                    CaisseGestionnaire = short.TryParse(organismeAmo?.CodeCaisseGestionnaire, out var caisse) ? caisse : default,
                    CentreGestionnaire = short.TryParse(organismeAmo?.CodeCentreGestionnaire, out var centre) ? centre : default,
                    CodeGestion = reponse.Assure?.CodeGestionAMassure,
                },
                Beneficiaires =
                [
                    new VitaleBeneficiaire
                    {
                        Identite = new VitaleIdentite
                        {
                            NomUsuel = reponse.NomUsuel,
                            NomDeFamille = reponse.NomdeFamille,
                            Prenom = reponse.Prenom,
                            Nir = AdRiRequestInfo.BeneficiaireNir,
                            CleNir = AdRiRequestInfo.BeneficiaireCleNir,
                            DateNaissance = AdRiRequestInfo.BirthDate.ToVitaleString(),
                            RangNaissance = AdRiRequestInfo.RangNaissance,
                            Qualite = int.TryParse(reponse.SituationAdministrativeAMO?.CodeQualite, out var qualite) ? (Qualite)qualite : default,
                        },
                        PeriodesCodeCouverture = [],
                    },
                ],
            };
            // Matched against the patient files of the typed insured NIR in the same way as after
            // a card read.
            Beneficiaires = vitaleCard.Beneficiaires.Select(x => new BeneficiaireViewModel(vitaleCard, x)).ToList();
            await SetPatients(AdRiRequestInfo.AssureNir);
            // Billing takes the CPS data from here, as after a card read.
            InfoPS = _cpsCard.InfoPS;
            // The single built beneficiary becomes the selection, which GetAdriInfo then uses to
            // attach the rights.
            SelectedBeneficiaire = Beneficiaires.First();
        }

        /// <summary>
        /// The 100 ms delay runs after IsBusy is already true; IsBusy is cleared in finally even
        /// when the call throws.
        /// </summary>
        private async Task<ADRiDroitsResponse> GetAdriInfo(InfoPS infoPS, ADRiRequestInfo requestInfo)
        {
            try
            {
                IsBusy = true;
                await Task.Delay(100);
                AdriErrorMessage = null;
                var adriService = new AdriService();
                // The response is wrapped before IsSuccess is checked, but only a successful one
                // is returned; otherwise the service's error message is copied and null returned.
                var response = new ADRiDroitsResponse(await adriService.Get(infoPS, requestInfo));
                if (adriService.IsSuccess)
                {
                    return response;
                }

                AdriErrorMessage = adriService.ErrorMessage;
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sends the selected beneficiary with PatientId set to the given id (0 by default), then
        /// refreshes the patient repository and reruns matching; IsBeneficiaryWorking is cleared in
        /// finally.
        /// </summary>
        public async Task<PatientBeneficiaireViewModel> CreateNewPatient(int id = 0)
        {
            try
            {
                IsBeneficiaryWorking = true;
                await Task.Delay(1000);
                var beneficiaryWebService = MobileUnity.Resolve<IBeneficiaryWebService>();
                var donneesAssure = SelectedBeneficiaire.VitaleDonneesAssure;
                var identite = SelectedBeneficiaire.VitaleBeneficiaire.Identite;
                // A missing beneficiary key or "00" falls back to the insured's key, so "00" with
                // an insured key of "45" sends "45"; an empty beneficiary NIR likewise falls back
                // to the insured's NIR.
                var cleNir = string.IsNullOrEmpty(identite.CleNir) || identite.CleNir == "00"
                    ? donneesAssure.CleNir
                    : identite.CleNir;
                var nir = string.IsNullOrEmpty(identite.Nir) ? donneesAssure.NumeroNationalImmatriculation : identite.Nir;

                var apiBeneficiary = new BeneficiaryApiModel
                {
                    CleNir = cleNir,
                    Nir = nir,
                    RangNaissance = identite.RangNaissance,
                    Patient = identite.ToPatient(),
                    PatientId = id,
                };
                var patientResult = await beneficiaryWebService.CreateOrUpdate(apiBeneficiary);
                if (beneficiaryWebService.IsSuccess)
                {
                    await MobileUnity.Resolve<PatientRepository>().Refresh(true);
                    // Matching reruns with the NIR sent, so the returned patient is null when the
                    // call fails or when the saved patient's rank and birth date do not match the
                    // selected beneficiary.
                    await SetPatients(nir);
                    return SelectedBeneficiaire.Patients.FirstOrDefault(x => x.Patient.Id == patientResult.Id);
                }

                return null;
            }
            finally
            {
                IsBeneficiaryWorking = false;
            }
        }

        /// <summary>
        /// On success the repository is refreshed and matching reruns with the NIR chosen as in
        /// CreateNewPatient; on failure nothing changes locally.
        /// </summary>
        public async Task DissociatePatient(int patientId)
        {
            try
            {
                IsBeneficiaryWorking = true;
                var beneficiaryWebService = MobileUnity.Resolve<IBeneficiaryWebService>();
                await beneficiaryWebService.Remove(patientId);

                if (beneficiaryWebService.IsSuccess)
                {
                    await MobileUnity.Resolve<PatientRepository>().Refresh();
                    var donneesAssure = SelectedBeneficiaire.VitaleDonneesAssure;
                    var identite = SelectedBeneficiaire.VitaleBeneficiaire.Identite;
                    var nir = string.IsNullOrEmpty(identite.Nir) ? donneesAssure.NumeroNationalImmatriculation : identite.Nir;
                    await SetPatients(nir);
                }
            }
            finally
            {
                IsBeneficiaryWorking = false;
            }
        }

        /// <summary>
        /// GoToBillingMessage is cleared first, so a passing check leaves it null; a null
        /// Beneficiaires list fails the first check.
        /// </summary>
        public bool CanGoToBilling()
        {
            GoToBillingMessage = null;
            var selectedBeneficiaires = Beneficiaires?.Where(x => x.IsSelected).ToList();
            if (selectedBeneficiaires?.Any() != true)
            {
                GoToBillingMessage = "Veuillez sélectionner un bénéficiaire";
                return false;
            }

            // Passes as soon as any one selected beneficiary has a patient, even if the others
            // have none.
            if (selectedBeneficiaires.All(x => !x.HasPatient))
            {
                GoToBillingMessage = "Veuillez associer au moins une fiche patient au bénéficiaire.";
                return false;
            }

            return true;
        }
    }
}
