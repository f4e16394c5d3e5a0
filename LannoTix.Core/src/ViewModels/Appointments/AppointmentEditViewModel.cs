/*
 * Drives the screen for adding a patient to, updating, cancelling or refusing one appointment
 * slot. Initialize loads the slot and its motives, assets and prescriptions, and seeds an
 * EditRdvModel that every later call edits. It must finish before SetPatient,
 * CancelPatientSelection, CheckAppointments or Validate, because they all dereference EditRdvModel
 * or the selector built from it. The Can* flags are computed only from AppointmentAction, the
 * appointment status and IsPrivate, so the setters for those values raise change notifications for
 * every flag that reads them. Validate copies the motive, asset and prescription selections into
 * the model and sends it through IAppointmentWebService.Edit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Helpers;
using Mobile.Core.Helpers;

namespace LannoTix.Core.ViewModels.Appointments
{
    public class AppointmentEditViewModel : PageViewModelBase
	{
        private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
        private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();

		/// <summary>
		/// Set in the finally of Initialize, so even a failed load marks the view model loaded and
		/// later Initialize calls return at once.
		/// </summary>
		private bool _isLoaded;

		private string _buttonText;
		public string ButtonText
		{
			get => _buttonText;
			set => SetProperty(ref _buttonText, value);
		}

		private string _patientName;
		public string PatientName
		{
			get => _patientName;
			set => SetProperty(ref _patientName, value);
		}

		private List<ColorLabelViewModel> _motives;
		public List<ColorLabelViewModel> Motives
		{
			get => _motives;
			set => SetProperty(ref _motives, value);
		}

		private List<ColorLabelViewModel> _assets;
		public List<ColorLabelViewModel> Assets
		{
			get => _assets;
			set => SetProperty(ref _assets, value);
		}

		private EditRdvModel _editRdvModel;
		public EditRdvModel EditRdvModel
		{
			get => _editRdvModel;
			// Also notifies IsRdvConfirmed and CanPatientConfirm, because both read values from
			// the model.
			private set
			{
				if (Equals(_editRdvModel, value))
					return;
				_editRdvModel = value;
				RaisePropertyChanged(() => IsRdvConfirmed);
				RaisePropertyChanged(() => CanPatientConfirm);
				RaisePropertyChanged(() => EditRdvModel);
			}
		}

		private PrescriptionsSelectorViewModel _prescriptionsSelectorViewModel;
		public PrescriptionsSelectorViewModel PrescriptionsSelectorViewModel
		{
			get => _prescriptionsSelectorViewModel;
			private set
			{
				if (Equals(_prescriptionsSelectorViewModel, value))
					return;
				_prescriptionsSelectorViewModel = value;
				RaisePropertyChanged(() => PrescriptionsSelectorViewModel);
			}
		}

		public bool IsRdvConfirmed
		{
			// Defaults to false until Initialize has built the model.
			get => EditRdvModel?.IsRdvConfirmed ?? false;
			set
			{
				// The confirmed flag lives on the model, so without a model a write is dropped but
				// the notifications still fire.
				if (EditRdvModel != null)
					EditRdvModel.IsRdvConfirmed = value;
				RaisePropertyChanged(() => CanPatientConfirm);
				RaisePropertyChanged(() => IsRdvConfirmed);
			}
		}


		private AppointmentAction _appointmentAction;
		public AppointmentAction AppointmentAction
		{
			get => _appointmentAction;
			set
			{
				if (_appointmentAction == value)
					return;
				_appointmentAction = value;
				RaisePropertyChanged(() => CanSelectPatient);
				RaisePropertyChanged(() => CanViewPatient);
				RaisePropertyChanged(() => CanPatientConfirm);
				RaisePropertyChanged(() => CanConfirm);
				RaisePropertyChanged(() => CanBlock);
				RaisePropertyChanged(() => CanSetAtHome);
				RaisePropertyChanged(() => CanCreateSlot);
				RaisePropertyChanged(() => CanCancel);
				RaisePropertyChanged(() => ConfirmationText);
				RaisePropertyChanged(() => CanLateCancel);
				RaisePropertyChanged(() => AppointmentAction);
			}
		}

		private Appointment _appointment;
		public Appointment Appointment
		{
			get => _appointment;
			set
			{
				if (Equals(_appointment, value))
					return;
				_appointment = value;
				RaisePropertyChanged(() => Status);
				RaisePropertyChanged(() => CanViewPatient);
				RaisePropertyChanged(() => CanSelectPatient);
				RaisePropertyChanged(() => CanPatientConfirm);
				RaisePropertyChanged(() => CanConfirm);
				RaisePropertyChanged(() => CanBlock);
				RaisePropertyChanged(() => CanSetAtHome);
				RaisePropertyChanged(() => CanCreateSlot);
				RaisePropertyChanged(() => CanLateCancel);
				RaisePropertyChanged(() => IsStatusAvailable);
				RaisePropertyChanged(() => DateFormat);
				RaisePropertyChanged(() => HourFormat);
				RaisePropertyChanged(() => Appointment);
			}
		}

		
		/// <summary>
		/// A missing appointment counts as Available here, while IsStatusAvailable below reports
		/// false for the same null case.
		/// </summary>
		public AppointmentStatus Status => Appointment?.Status ?? AppointmentStatus.Available;

		public bool IsStatusAvailable => Appointment?.Status == AppointmentStatus.Available;

		/// <summary>
		/// Selectable patients are viewable unless the view is private; otherwise the slot must be
		/// booked and its IsPrivate exactly false (null counts as private). Example: Confirmed,
		/// IsPrivate false on both the appointment and the view model gives true.
		/// </summary>
		public bool CanViewPatient =>
			(CanSelectPatient || !(Status == AppointmentStatus.Available || Appointment?.IsPrivate != false)) &&
			!IsPrivate;

		public bool CanSelectPatient => AppointmentAction == AppointmentAction.AddPatient &&
		                                Status == AppointmentStatus.Available;

		public bool CanPatientConfirm =>
			(AppointmentAction == AppointmentAction.AddPatient && !IsRdvConfirmed) ||
			(Status == AppointmentStatus.ToBeConfirmed && AppointmentAction == AppointmentAction.Update);

		public bool CanConfirm =>
			AppointmentAction == AppointmentAction.AddPatient ||
			(AppointmentAction == AppointmentAction.Cancel && Status == AppointmentStatus.Confirmed);

		public bool CanBlock => Status == AppointmentStatus.Available &&
		                        AppointmentAction == AppointmentAction.Update;

		/// <summary>
		/// Any status other than ToBeConfirmed or Confirmed allows it regardless of action; those
		/// two statuses allow it only during Update.
		/// </summary>
		public bool CanSetAtHome =>
			(Status != AppointmentStatus.ToBeConfirmed && Status != AppointmentStatus.Confirmed) ||
			((Status == AppointmentStatus.ToBeConfirmed || Status == AppointmentStatus.Confirmed) &&
			 (AppointmentAction == AppointmentAction.Update));

		/// <summary>
		/// Example: Update on a NotConfirmed slot gives true, Cancel on a ToBeConfirmed slot gives
		/// false, Unconfirm on a ToBeConfirmed slot gives true.
		/// </summary>
		public bool CanCreateSlot =>
			(AppointmentAction == AppointmentAction.Update &&
			 (Status == AppointmentStatus.Cancelled ||
			  Status == AppointmentStatus.ToBeCancelled ||
			  Status == AppointmentStatus.NotConfirmed)) ||
			(AppointmentAction == AppointmentAction.Cancel && Status == AppointmentStatus.Confirmed) ||
			(AppointmentAction == AppointmentAction.Unconfirm && Status == AppointmentStatus.ToBeConfirmed);

		public bool CanCancel => AppointmentAction == AppointmentAction.Cancel;

		public string ConfirmationText => CanCancel ? "Confirmer l'annulation" : "Confirmer";

		/// <summary>
		/// Cancelled and ToBeCancelled enable this under any action; Confirmed does only when the
		/// action is Cancel.
		/// </summary>
		public bool CanLateCancel =>
			(AppointmentAction == AppointmentAction.Cancel && Status == AppointmentStatus.Confirmed) ||
			Status == AppointmentStatus.Cancelled ||
			Status == AppointmentStatus.ToBeCancelled;

		private bool _isPatientSelected = false;
		public bool IsPatientSelected
		{
			get => _isPatientSelected;
			set
			{
				if (_isPatientSelected == value)
					return;
				_isPatientSelected = value;
				RaisePropertyChanged(() => IsPatientSelected);
			}
		}

		private string _title;
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		/// <summary>
		/// Yields null when no appointment is loaded.
		/// </summary>
		public string DateFormat => Appointment?.StartDateTime.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);

		public string HourFormat => Appointment != null ? $"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}" : null;

		private bool _isPrivate = false;
		public bool IsPrivate
		{
			get => _isPrivate;
			set
			{
				if (_isPrivate == value)
					return;
				_isPrivate = value;
				RaisePropertyChanged(() => CanViewPatient);
				RaisePropertyChanged(() => IsPrivate);
			}
		}

		private IList<AppointmentCheckDTO> _appointmentCheckDtos;
		public IList<AppointmentCheckDTO> AppointmentCheckDtos
		{
			get => _appointmentCheckDtos;
			set
			{
				if (Equals(_appointmentCheckDtos, value))
					return;
				_appointmentCheckDtos = value;
				RaisePropertyChanged(() => AppointmentCheckDtos);
			}
		}

		private string _checkMessage;
		public string CheckMessage
		{
			get => _checkMessage;
			set => SetProperty(ref _checkMessage, value);
		}

		public async Task Initialize(int id, AppointmentAction appointmentAction, bool isPrivate)
		{
			if (_isLoaded)
				return;

			try
			{
				IsBusy = true;
				// For a new booking privacy comes from the caller; for every other action it is
				// read from the loaded appointment. It must be set before SetButtonText, which
				// picks the title from IsPrivate.
				if (appointmentAction == AppointmentAction.AddPatient)
					IsPrivate = isPrivate;

				Appointment = await _appointmentRepository.One(id);

				if (appointmentAction != AppointmentAction.AddPatient)
					IsPrivate = Appointment.IsPrivate;

				await RefreshMotives();
				// Appointment is dereferenced here and below, so a null result from One throws and
				// leaves the screen unloaded for good.
				Assets = await AppointmentHelper.GetAllAssetsBooking(Appointment);
				// Set after Appointment so the flag notifications it raises see the loaded status.
				AppointmentAction = appointmentAction;
				SetButtonText(appointmentAction);

				var editRdvModel = new EditRdvModel(Appointment) {Action = appointmentAction};
				// An available slot has no patient yet, so it gets an empty phone number to fill
				// in.
				if (Appointment.Status == AppointmentStatus.Available)
					editRdvModel.PhoneNumber = new PhoneNumber();
				EditRdvModel = editRdvModel;

				// Cancellation pre-fills the notification options from the physician's settings,
				// but only when those settings ask for a new slot.
				if (appointmentAction == AppointmentAction.Cancel)
				{
					var physicianParameters = UserSettings.Current.PhysicianParameters;
					EditRdvModel.CreateNewSlot = physicianParameters.AddNewSlot;
					if (EditRdvModel.CreateNewSlot)
					{
						EditRdvModel.NotifyAlert = physicianParameters.CancellationNotifyAlertList;
						EditRdvModel.AlertDelay = physicianParameters.NotifyAlertDelay;
						EditRdvModel.NotifyQueue = physicianParameters.CancellationNotifyQueueList;
						EditRdvModel.QueueDelay = physicianParameters.NotifyQueueDelay;
						EditRdvModel.NotifyOffice = physicianParameters.CancellationNotifyOfficePatient;
					}
				}

				// Prescriptions start as those attached to the appointment; SetPatient later
				// replaces them with the chosen patient's.
				EditRdvModel.Prescriptions = await _prescriptionRepository.AllForAppointment(Appointment);

				PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel(EditRdvModel);
            }
			finally
			{
                IsBusy = false;
				_isLoaded = true;
            }
		}

		private void SetButtonText(AppointmentAction appointmentAction)
		{
			switch (appointmentAction)
			{
				case AppointmentAction.AddPatient:
					Title = IsPrivate ? "Ajouter un rendez-vous personnel" : "Prendre un rendez-vous";
					ButtonText = "Envoyer";
					break;
				case AppointmentAction.Update:
					Title = "Modifier un rendez-vous"; 
					ButtonText = "Mettre à jour";
					break;
				case AppointmentAction.Cancel:
					Title = "Annuler un rendez-vous";
					ButtonText = "Annuler le rendez-vous"; 
					break;
				case AppointmentAction.Unconfirm:
					Title = "Refuser un rendez-vous";
					ButtonText = "Refuser"; 
					break;
				default:
					// Any action outside these four aborts Initialize after the appointment has
					// been loaded.
					throw new System.ArgumentOutOfRangeException(nameof(appointmentAction), appointmentAction, null);
			}
		}

		private async Task RefreshMotives()
		{
			var motiveRepository = MobileUnity.Resolve<MotiveRepository>();
			// FillAppointment is awaited before the projection, which reads Appointment.Motives to
			// decide selection.
			var motives = await motiveRepository.Refresh(false);
			await motiveRepository.FillAppointment(Appointment);

			// Null motives are dropped, each remaining one is marked selected when its Id appears
			// among the appointment's MotiveId values (none when Appointment.Motives is null), and
			// the list is sorted by label text.
			Motives = motives.Where(x => x != null)
				.Select(x => new ColorLabelViewModel(x) {IsSelected = Appointment.Motives?.Any(y => x.Id == y.MotiveId) == true})
				.OrderBy(x => x.Text).ToList();
		}

		public async Task SetPatient(Patient patient)
		{
			// Name is shown surname first, e.g. "Martin Paul".
			PatientName = patient.LastName + " " + patient.FirstName;
			EditRdvModel.PatientId = patient.Id;
			EditRdvModel.IsNewPatient = false;
			IsPatientSelected = true;

			EditRdvModel.Prescriptions = await _prescriptionRepository.AllForPatient(patient.Id);

			// A new selector is built so it reads the prescriptions just loaded for this patient.
			PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel(EditRdvModel);
		}

		public void CancelPatientSelection()
		{
			PatientName = string.Empty;
			EditRdvModel.PatientId = null;
			IsPatientSelected = false;
			// Keeps the existing selector but empties its prescriptions; requires Initialize to
			// have created the selector.
			PrescriptionsSelectorViewModel.Prescriptions = new List<PrescriptionBooking>();
			PrescriptionsSelectorViewModel.IsNewPrescription = false;
		}

		public async Task CheckAppointments()
		{
			// Cleared first so an offline or non-recurring check leaves no stale message.
			CheckMessage = null;
			var connectivityService = MobileUnity.Resolve<LannoTix.Core.Interfaces.IConnectivityService>();

			if (!connectivityService.IsConnected) 
				return;

			if (!EditRdvModel.IsRecurring)
				return;

			var appointmentApi = MobileUnity.Resolve<IAppointmentWebService>();
			// The check covers the recurrence count currently on the model.
			var appointmentModel = await appointmentApi.CheckAppointment(Appointment, EditRdvModel.RecurrenceCount);

			if (appointmentApi.IsSuccess)
			{
				// Results are copied to an array, or null when absent, and stored on the model as
				// well.
				AppointmentCheckDtos = appointmentModel.Results?.ToArray();
				EditRdvModel.RecurrenceCheck = AppointmentCheckDtos;
				CheckMessage = "Jusqu'au " + appointmentModel.EndDate;
				// Zero or negative conflict counts add no suffix; 3 conflicts gives " : 3
				// conflits".
				switch (appointmentModel.NbConflicts)
				{
					case 1:
						CheckMessage += " : 1 conflit";
						break;
					case int conflicts when conflicts > 1:
						CheckMessage += $" : {conflicts} conflits";
						break;
				}
			}
			else
			{
				CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";
			}

		}

		public async Task<bool> Validate()
		{
			// A busy view model rejects the call instead of sending twice.
			if (IsBusy)
				return false;

			try
			{
                if (!await VerificationAndLock())
					return false;

                // Consolidation runs before the privacy flag is forced, so that flag is not
                // overwritten by it.
                EditRdvModel.ConsolidateBeforeSending();

                if (AppointmentAction == AppointmentAction.AddPatient && IsPrivate)
                    EditRdvModel.Appointment.IsPrivate = true;

                EditRdvModel.HandleAssets = true;
				EditRdvModel.HandleMotives = true;
				EditRdvModel.HandlePrescription = true;
				// Every motive and asset is sent with its selected state, not only the selected
				// ones; Assets must be non-null here.
				EditRdvModel.Motives = Motives.Select(x => new MotiveSelectionApi {Id = x.Id, IsSelected = x.IsSelected}).ToList();
				EditRdvModel.Assets = Assets.Select(x => new AssetSelectionApi {Id = x.Id, IsSelected = x.IsSelected}).ToList();

				PrescriptionsSelectorViewModel.CopyTo(EditRdvModel);

				var apiService = MobileUnity.Resolve<IAppointmentWebService>();

				await apiService.Edit(EditRdvModel);
                return SetMessageAndReturn(apiService);
			}
			finally
			{
                // The finally block releases ValidationSemaphore and clears IsBusy on every exit,
                // including when VerificationAndLock returns false.
                ValidationSemaphore.Release();

                IsBusy = false;
            }
		}

		public bool MotiveSelected(Motive motive)
		{
			// Only a motive with UseDuration and a positive Duration changes the slot length; e.g.
			// Duration 30 sets NewDuration to 30 and returns true.
			if (!motive.UseDuration || motive.Duration <= 0)
				return false;

			EditRdvModel.NewDuration = motive.Duration;

			return true;
		}
	}
}
