using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.Xaml.Prescribers;

namespace LannoTix.Core.Views.Xaml.PrescriptionViews
{
    public partial class PrescriptionEditView : ContentPage
    {
        private readonly PrescriptionEditViewModel _prescriptionEditViewModel = new();
        private readonly int _prescriptionId;
        private readonly List<Patient> _patients;
        private readonly PrescriptionsSelectorViewModel _prescriptionsSelectorViewModel;

        /// <summary>
        /// Modification de l'ordonnance prescriptionId (0 : nouvelle ordonnance).
        /// </summary>
        public PrescriptionEditView(int prescriptionId)
        {
            _prescriptionId = prescriptionId;
            BindingContext = _prescriptionEditViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Nouvelle ordonnance à facturer pour l'un de ces patients.
        /// </summary>
        public PrescriptionEditView(List<Patient> patients) : this(0)
        {
            _patients = patients;
        }

        /// <summary>
        /// Nouvelle ordonnance d'un rendez-vous, gardée par le sélecteur (PrescriptionsSelectorView)
        /// jusqu'à l'enregistrement du rendez-vous.
        /// </summary>
        public PrescriptionEditView(PrescriptionsSelectorViewModel prescriptionsSelectorViewModel) : this(0)
        {
            _prescriptionsSelectorViewModel = prescriptionsSelectorViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page appears: the view model loads once, then only re-reads the
            // prescriber of an edited prescription (it may have been changed in PrescriberEditView).
            if (_patients != null)
                _prescriptionEditViewModel.Initialize(_patients);
            else if (_prescriptionsSelectorViewModel != null)
                _prescriptionEditViewModel.Initialize(_prescriptionsSelectorViewModel);
            else
                await _prescriptionEditViewModel.Initialize(_prescriptionId);
        }

        private async void SelectPrescriberButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PrescriberListView(PrescriberCallBack));
        }

        private async Task PrescriberCallBack(Prescriber prescriber)
        {
            // The list is closed first so the page is back in front before the prescriber is applied.
            await Navigation.PopModalAsync();
            _prescriptionEditViewModel.SetPrescriber(prescriber);
        }

        private void NewPrescriberButton_OnClicked(object sender, EventArgs e)
        {
            _prescriptionEditViewModel.DefineNewPrescriber();
        }

        private async void EditPrescriberButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PrescriberEditView(_prescriptionEditViewModel.PrescriptionsSelectorViewModel.Prescriber.Id));
        }

        private void CancelPrescriberButton_OnClicked(object sender, EventArgs e)
        {
            _prescriptionEditViewModel.CancelPatientSelection();
        }

        private async void ValidateButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The page stays open when validation fails.
            if (!await _prescriptionEditViewModel.Validate())
                return;

            // Opened from the prescriptions selector of an appointment form, the page is modal.
            if (_prescriptionEditViewModel.EditOrigin == PrescriptionEditOrigin.NewPrescriptionFromSelector)
                await Navigation.PopModalAsync();
            else
                await Navigation.PopAsync();
        }
    }
}
