/*
 * Shows a patient's mail summary page. The patient id is kept for loading when the page appears,
 * and sending closes the page only when it succeeds.
 */
namespace LannoTix.Core.Views.Xaml.PatientViews;

using ViewModels.Patients;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PatientMailSummaryView
{
    private readonly int _patientId;
    private readonly PatientMailSummaryViewModel _patientMailSummaryViewModel;

    public PatientMailSummaryView(int patientId, string vmPatientName)
    {
        _patientId = patientId;
        InitializeComponent();
        IconImageSource = new AwesomeFontImage(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.paper_plane);

        // Read only after InitializeComponent has loaded the markup; the cast fails unless the
        // context is a PatientMailSummaryViewModel.
        _patientMailSummaryViewModel = (PatientMailSummaryViewModel)BindingContext;

        PatientTitle.Text = vmPatientName;
    }

    protected override async void OnAppearing()
    {
        // Loading finishes before base.OnAppearing runs.
        await _patientMailSummaryViewModel.Initialize(_patientId);

        base.OnAppearing();
    }

    private async void Send_OnClicked(object sender, EventArgs e)
    {
        // Animation du bouton
        await Helpers.AnimationHelper.TapButtonAnimation(sender);

        // On a false result the page stays open.
        if (await _patientMailSummaryViewModel.Send())
        {
            await Navigation.PopAsync();
        }
    }
}
