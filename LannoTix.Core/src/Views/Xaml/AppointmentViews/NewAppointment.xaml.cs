using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.Xaml.PatientsView;

namespace LannoTix.Core.Views.Xaml.AppointmentViews
{
    public partial class NewAppointment : ContentPage
    {
        private readonly NewAppointmentViewModel _newAppointmentViewModel;
        private readonly int _patientId;
        private readonly bool _isFromPatientsList;
        private bool _isInitialized;

        /// <summary>
        /// Nouveau rendez-vous du patient. isFromPatientsList : la page est poussée au-dessus de la
        /// liste où le patient vient d'être choisi (accueil) ; cette liste est retirée une fois le
        /// rendez-vous pris.
        /// </summary>
        public NewAppointment(int patientId, bool isFromPatientsList)
        {
            _patientId = patientId;
            _isFromPatientsList = isFromPatientsList;
            // The slot popups share this view model, so their choices land on this page.
            BindingContext = _newAppointmentViewModel = new NewAppointmentViewModel();

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The page appears again when a slot popup closes; loading again would drop the
            // selection.
            if (_isInitialized)
                return;
            _isInitialized = true;
            await _newAppointmentViewModel.Initialize(_patientId);
        }

        private async void SelectSlotsButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new SelectSlotModalView(_newAppointmentViewModel));
        }

        private async void NewSlotButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NewSlotModalView(_newAppointmentViewModel));
        }

        private void ClearSlotsButton_OnClicked(object sender, EventArgs e)
        {
            _newAppointmentViewModel.ClearSelectedAppointments();
        }

        private async void ValidateButton_OnClicked(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The page stays open when the booking fails; the error is in the message box.
            if (!await _newAppointmentViewModel.Send())
                return;

            if (_isFromPatientsList)
            {
                var patientsList = Navigation.NavigationStack.LastOrDefault(x => x is PatientsListView);
                if (patientsList != null)
                    Navigation.RemovePage(patientsList);
            }

            await Navigation.PopAsync();
        }
    }
}
