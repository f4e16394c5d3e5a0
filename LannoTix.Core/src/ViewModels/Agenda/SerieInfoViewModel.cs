/*
 * Gathers a series of agenda appointments so they can be booked together in one request. A shared
 * ManyRdvModel collects the patient, duration, motives, assets and prescriptions. Initialize sorts
 * the appointments and loads the motive and asset lists once. SetPatient or
 * CancelPatientSelection, MotiveSelected and UpdateAppointments adjust the pending series. Send
 * validates it, copies every selection into ManyRdvModel, posts it through the appointment web
 * service, and on success asks the owning AgendaViewModel to stop series mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using Mobile.Core.Helpers;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Prescriptions;

namespace LannoTix.Core.ViewModels.Agenda
{
    public class SerieInfoViewModel : PageViewModelBase
    {
        private bool _isLoaded;
        /// <summary>
        /// Owning agenda; removals and ending the series are delegated to it rather than handled
        /// here.
        /// </summary>
        private readonly AgendaViewModel _agendaViewModel;
        private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
        private ManyRdvModel _manyRdvModel;
        private List<Appointment> _appointments;
        private List<ColorLabelViewModel> _motives;
        private List<ColorLabelViewModel> _assets;
        private bool _isPatientSelected;
        private string _patientName;
        private PrescriptionsSelectorViewModel _prescriptionsSelectorViewModel;

        /// <summary>
        /// The new duration defaults to 30 minutes until a motive with its own duration, or the
        /// user, changes it.
        /// </summary>
        public SerieInfoViewModel(AgendaViewModel agendaViewModel)
        {
            _agendaViewModel = agendaViewModel;
            Appointments = new List<Appointment>();
            ManyRdvModel = new ManyRdvModel { NewDuration = 30 };
            PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel();
        }

        public ManyRdvModel ManyRdvModel
        {
            get => _manyRdvModel;
            set
            {
                if (Equals(_manyRdvModel, value))
                {
                    return;
                }

                _manyRdvModel = value;
                RaisePropertyChanged();
            }
        }

        public List<Appointment> Appointments
        {
            get => _appointments;
            private set
            {
                if (Equals(_appointments, value))
                {
                    return;
                }

                _appointments = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get => _motives;
            set
            {
                if (Equals(_motives, value))
                {
                    return;
                }

                _motives = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get => _assets;
            set
            {
                if (Equals(_assets, value))
                {
                    return;
                }

                _assets = value;
                RaisePropertyChanged();
            }
        }

        public bool IsPatientSelected
        {
            get => _isPatientSelected;
            set
            {
                if (_isPatientSelected == value)
                {
                    return;
                }

                _isPatientSelected = value;
                RaisePropertyChanged();
            }
        }

        public string PatientName
        {
            get => _patientName;
            set
            {
                if (string.Equals(_patientName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _patientName = value;
                RaisePropertyChanged();
            }
        }

        public PrescriptionsSelectorViewModel PrescriptionsSelectorViewModel
        {
            get => _prescriptionsSelectorViewModel;
            private set
            {
                if (Equals(_prescriptionsSelectorViewModel, value))
                {
                    return;
                }

                _prescriptionsSelectorViewModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The sorting and office-name step runs on every call, so appointments added between calls
        /// are put in start-time order each time. Only the motive and asset loading is skipped
        /// after the first successful call.
        /// </summary>
        public async Task Initialize()
        {
            if (Appointments.Any())
            {
                Appointments = Appointments
                    .OrderBy(x => x.StartDateTime)
                    .ToList();

                Appointments.SetOfficeNames();
            }

            if (_isLoaded)
            {
                return;
            }

            try
            {
                IsBusy = true;
                await RefreshMotives();
                Assets = await AppointmentHelper.GetAllAssetsBooking(false);
                // Marked loaded only once both loads succeed, so a failed first load is retried on
                // the next call.
                _isLoaded = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task RefreshMotives()
        {
            var motives = await MobileUnity.Resolve<MotiveRepository>().Refresh(false);
            Motives = motives
                .Where(x => x != null)
                .Select(x => new ColorLabelViewModel(x))
                .OrderBy(x => x.Text)
                .ToList();
        }

        /// <summary>
        /// Forwards to the agenda view model and does not edit the local Appointments list itself.
        /// </summary>
        public void RemoveAppointment(Appointment appointment)
        {
            _agendaViewModel.RemoveAppointmentSerie(appointment);
        }

        /// <summary>
        /// Selecting an existing patient clears IsNewPatient and loads that patient's
        /// prescriptions. A fresh selector is built around them, so a previous patient's choices
        /// are not carried over. The displayed name is last name first, for example "Martin Anne".
        /// </summary>
        public async Task SetPatient(Patient patient)
        {
            PatientName = $"{patient.LastName} {patient.FirstName}";
            ManyRdvModel.Patient_Id = patient.Id;
            ManyRdvModel.IsNewPatient = false;
            IsPatientSelected = true;
            ManyRdvModel.Prescriptions = await _prescriptionRepository.AllForPatient(patient.Id);
            PrescriptionsSelectorViewModel = new PrescriptionsSelectorViewModel
            {
                Prescriptions = ManyRdvModel.Prescriptions,
            };
        }

        /// <summary>
        /// Keeps the same selector instance but empties its list and new-prescription flag.
        /// ManyRdvModel.Prescriptions is not cleared here; it is replaced on the next SetPatient.
        /// </summary>
        public void CancelPatientSelection()
        {
            PatientName = string.Empty;
            ManyRdvModel.Patient_Id = null;
            IsPatientSelected = false;
            PrescriptionsSelectorViewModel.Prescriptions = new List<Interfaces.Api.PrescriptionBooking>();
            PrescriptionsSelectorViewModel.IsNewPrescription = false;
        }

        /// <summary>
        /// Returns false and leaves NewDuration as it was when the motive does not impose a
        /// duration, or when that duration is zero or negative. A motive with UseDuration and a
        /// Duration of 45 sets NewDuration to 45 and returns true.
        /// </summary>
        public bool MotiveSelected(Motive motive)
        {
            if (!motive.UseDuration
                || motive.Duration <= 0)
            {
                return false;
            }

            ManyRdvModel.NewDuration = motive.Duration;
            return true;
        }

        /// <summary>
        /// Every appointment keeps its start time and gets end = start + duration. Both EndDateTime
        /// and NewEndForSerie receive the same value.
        /// </summary>
        public void UpdateAppointments()
        {
            if (!Appointments.Any())
            {
                return;
            }

            // Clamped to at least one minute so an end never falls on or before its start; a
            // NewDuration of 0 gives 1. With 45, a 09:00 appointment ends at 09:45.
            var duration = Math.Max(1, ManyRdvModel.NewDuration);

            Appointments.ForEach(x =>
            {
                var endDateTime = x.StartDateTime.AddMinutes(duration);
                x.EndDateTime = endDateTime;
                x.NewEndForSerie = endDateTime;
            });
        }

        /// <summary>
        /// IsBusy is set before the try block and cleared in finally, so it is released on
        /// validation failure, success or exception. A validation failure returns false with
        /// ErrorMessage set and sends nothing.
        /// </summary>
        public async Task<bool> Send()
        {
            IsBusy = true;
            try
            {
                ErrorMessage = null;

                if (!IsValid())
                {
                    return false;
                }

                ManyRdvModel.Appointments = Appointments
                    .Select(x => new AppointmentSelectedModel(x))
                    .ToList();

                // Only selected motives and assets are sent, so each entry in the payload carries
                // IsSelected = true.
                ManyRdvModel.Motives = Motives
                    .Where(x => x.IsSelected)
                    .Select(x => new MotiveSelectionApi { Id = x.Id, IsSelected = x.IsSelected })
                    .ToList();

                ManyRdvModel.Assets = Assets
                    .Where(x => x.IsSelected)
                    .Select(x => new AssetSelectionApi { Id = x.Id, IsSelected = x.IsSelected })
                    .ToList();

                PrescriptionsSelectorViewModel.CopyTo(ManyRdvModel);

                var webService = MobileUnity.Resolve<IAppointmentWebService>();
                await webService.Many(ManyRdvModel);
                // SetMessageAndReturn turns the service's outcome into the return value and
                // surfaces its message; the series is ended only after a successful post.
                var isSuccess = SetMessageAndReturn(webService);

                if (isSuccess)
                {
                    await _agendaViewModel.StopSerie();
                }

                return isSuccess;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, whose text goes into
        /// ErrorMessage. A new patient needs only a last name. An existing patient needs a non-zero
        /// Patient_Id, and a null id counts as zero.
        /// </summary>
        private bool IsValid()
        {
            if (!Appointments.Any())
            {
                ErrorMessage = "Sélectionnez des rendez-vous.";
                return false;
            }

            if (ManyRdvModel.IsNewPatient)
            {
                if (string.IsNullOrEmpty(ManyRdvModel.LastName))
                {
                    ErrorMessage = "Veuillez saisir un nom pour votre patient";
                    return false;
                }
            }
            else if (ManyRdvModel.Patient_Id.GetValueOrDefault() == 0)
            {
                ErrorMessage = "Veuillez sélectionner un patient";
                return false;
            }

            return true;
        }
    }
}
