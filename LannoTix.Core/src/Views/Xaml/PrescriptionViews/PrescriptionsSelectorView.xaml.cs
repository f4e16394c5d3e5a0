using LannoTix.Core.ViewModels.Prescriptions;

namespace LannoTix.Core.Views.Xaml.PrescriptionViews
{
    /// <summary>
    /// Choix des ordonnances d'un rendez-vous (BindingContext : PrescriptionsSelectorViewModel, donné
    /// par la page qui l'affiche) ; une nouvelle ordonnance est saisie dans PrescriptionEditView et
    /// reste dans ce view model jusqu'à l'enregistrement du rendez-vous.
    /// </summary>
    public partial class PrescriptionsSelectorView : StackLayout
    {
        public PrescriptionsSelectorView()
        {
            InitializeComponent();
        }

        private async void NewPrescriptionButton_OnClicked(object sender, EventArgs e)
        {
            // Modal, like the patient list these forms open: SerieInfoView is itself a popup, with no
            // navigation page to push on.
            await Navigation.PushModalAsync(new PrescriptionEditView((PrescriptionsSelectorViewModel)BindingContext));
        }
    }
}
