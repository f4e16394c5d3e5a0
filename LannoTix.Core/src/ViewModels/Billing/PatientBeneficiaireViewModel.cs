/*
 * Prepares the beneficiary section of a billing screen from a BeneficiaireViewModel and a patient
 * record. The two-argument constructor stores both and immediately derives which parts of the form
 * to show: the birth-date century correction, the attestation form and the Alsace-Moselle
 * indicator. It also sets the text for the specific situation. The parameterless constructor
 * leaves BeneficiaireViewModel unset, so Initialize and those derivations depend on the other
 * constructor. Initialize builds the picker lists for specific situations and management modes.
 * Setters notify only when the value changes.
 */
using Mobile.Core.Cache;
using Mobile.Core.Services;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Billing.Enums;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Db;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.RG;
using DateTimeExtensions = Calnotia.Billing.Helpers.DateTimeExtensions;

namespace LannoTix.Core.ViewModels.Billing
{
	class PatientBeneficiaireViewModel : ViewModelBase
	{
		public BeneficiaireViewModel BeneficiaireViewModel { get; }

		private Models.Db.Patient _patient;

		public Models.Db.Patient? Patient { get => _patient; set { if (Equals(_patient, value)) return; _patient = value; RaisePropertyChanged(nameof(Patient)); } }

		private bool _showBirthdateCenturyCorrection;

		public bool ShowBirthdateCenturyCorrection { get => _showBirthdateCenturyCorrection; set { if (_showBirthdateCenturyCorrection == value) return; _showBirthdateCenturyCorrection = value; RaisePropertyChanged(nameof(ShowBirthdateCenturyCorrection)); } }

		private bool _showAttestationForm;

		public bool ShowAttestationForm { get => _showAttestationForm; set { if (_showAttestationForm == value) return; _showAttestationForm = value; RaisePropertyChanged(nameof(ShowAttestationForm)); } }

		private bool _showAlsaceMoselleIndicator;

		public bool ShowAlsaceMoselleIndicator { get => _showAlsaceMoselleIndicator; set { if (_showAlsaceMoselleIndicator == value) return; _showAlsaceMoselleIndicator = value; RaisePropertyChanged(nameof(ShowAlsaceMoselleIndicator)); } }

		private string? _situationSpecifiqueMessage;

		public string? SituationSpecifiqueMessage { get => _situationSpecifiqueMessage; set { if (string.Equals(_situationSpecifiqueMessage, value, StringComparison.Ordinal)) return; _situationSpecifiqueMessage = value; RaisePropertyChanged(nameof(SituationSpecifiqueMessage)); } }

		private List<PickerItem>? _situationsSpecifiques;

		public List<PickerItem>? SituationsSpecifiques { get => _situationsSpecifiques; set { if (Equals(_situationsSpecifiques, value)) return; _situationsSpecifiques = value; RaisePropertyChanged(nameof(SituationsSpecifiques)); } }

		private List<PickerItem>? _modesDeGestion;

		public List<PickerItem>? ModesDeGestion { get => _modesDeGestion; set { if (Equals(_modesDeGestion, value)) return; _modesDeGestion = value; RaisePropertyChanged(nameof(ModesDeGestion)); } }

		public PatientBeneficiaireViewModel()
		{
		}

		public PatientBeneficiaireViewModel(BeneficiaireViewModel beneficiaireViewModel, Models.Db.Patient patient)
		{
			Patient = patient;
			BeneficiaireViewModel = beneficiaireViewModel;
			// This must run after BeneficiaireViewModel is assigned, because both helper methods
			// read it.
			Bs20IdentificationDroitAmo();
			SetSituationSpecifiqueMessage();
		}

		public async Task Initialize()
		{
			// Picker lists come from the beneficiary's current specific situation and management
			// mode values.
			SituationsSpecifiques = BeneficiaireViewModel.SituationSpecifique.ToListPickerItems();
			ModesDeGestion = BeneficiaireViewModel.ModeGestion.ToListPickerItems();
			await Task.Delay(100);
		}

		private void Bs20IdentificationDroitAmo()
		{
			// All three flags are reset first. A medium that matches no case below therefore shows
			// neither the attestation form nor the indicator. Only the century correction may
			// still become visible.
			ShowBirthdateCenturyCorrection = false;
			ShowAttestationForm = false;
			ShowAlsaceMoselleIndicator = false;

			var now = MobileUnity.Resolve<IDateTimeService>().Now;
			VitaleIdentite? identite = BeneficiaireViewModel.VitaleBeneficiaire?.Identite;
			// Without an identity from the card, the century correction stays hidden and
			// BirthDateCentury is left unchanged.
			if (identite is not null)
			{
				// When the birth date text cannot be converted, nothing about the century is set.
				if (DateTimeExtensions.ToDateTime(identite.DateNaissance, out var birthDate))
				{
					// Stores the full year, for example 1985, so the view can offer another
					// century for the same date.
					BeneficiaireViewModel.BirthDateCentury = birthDate.Year;
					// The rule decides from the medium, the beneficiary's qualité, the current
					// time and the parsed birth date.
					ShowBirthdateCenturyCorrection = RgBeneficiaireDeSoins.ShowBirthdateCenturyCorrection(BeneficiaireViewModel.Medium, identite.Qualite, now, birthDate);
				}
			}

			switch (BeneficiaireViewModel.Medium)
			{
				case Calnotia.Billing.Models.Enums.VitaleMedium.NoAttestation:
				case Calnotia.Billing.Models.Enums.VitaleMedium.VitaleCard:
					// The indicator is shown only when SetAlsaceMoselleIndicator reports false.
					ShowAlsaceMoselleIndicator = !BeneficiaireViewModel.SetAlsaceMoselleIndicator();
					break;
				// With an attestation sheet, both the form and the indicator are always shown.
				case Calnotia.Billing.Models.Enums.VitaleMedium.AttestationSheet:
					ShowAttestationForm = true;
					ShowAlsaceMoselleIndicator = true;
					break;
			}
		}

		private void SetSituationSpecifiqueMessage()
		{
			// Only these three situations produce a message. Any other value leaves
			// SituationSpecifiqueMessage as it was, null right after construction.
			switch (BeneficiaireViewModel.SituationSpecifique)
			{
				case SituationSpecifique.C2S:
					// For C2S, the text is the enum description of the C2S detail.
					SituationSpecifiqueMessage = BeneficiaireViewModel.SituationSpecifiqueC2S.GetEnumDescription();
					break;
				case SituationSpecifique.SortantC2S:
					SituationSpecifiqueMessage = "Sortant de complémentaire santé solidaire";
					break;
				case SituationSpecifique.AME:
					SituationSpecifiqueMessage = "AME";
					break;
			}
		}

		public async Task<bool> UpdatePatientBillingInfo()
		{
			await Task.Delay(100);
			return true;
		}

		public override string ToString()
		{
			// Formats the patient as the last name, a space, then the first name.
			return $"{Patient.LastName} {Patient.FirstName}";
		}
	}
}
