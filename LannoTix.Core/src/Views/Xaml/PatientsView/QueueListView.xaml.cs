/*
 * Handles taps in a patient queue page, whether they come from a list view or a collection view,
 * and reacts to a picker change. Each tap pushes a patient tabbed page for the chosen queue entry,
 * using its patient id, last name and first name. Both tap handlers then clear the selection. The
 * picker handler asks the bound view model to update the queue.
 */
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.PatientViews;

namespace LannoTix.Core.Views.Xaml.PatientsView;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QueueListView : ContentPageBase
{
    public QueueListView()
    {
        InitializeComponent();
        IconImageSource = new AwesomeFontImage(AwesomeCharV6.Bars);
    }

    private async void NavigateToPatient(object sender, SelectedItemChangedEventArgs e)
    {
        // Clearing SelectedItem after navigation re-raises this event with null, so returning here
        // avoids a second push.
        if (e.SelectedItem == null)
            return;

        var patient = e.SelectedItem as PatientQueueModel;
        await Navigation.PushAsync(new PatientTabbedView(patient.PatientId, patient.Patient.LastName,
            patient.Patient.FirstName, NotificationRedirection.Patient));
        ((ListView)sender).SelectedItem = null;
    }

    private async void PatientList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The later SelectedItem reset re-fires this with an empty selection; the check stops it
        // from navigating again.
        if (e.CurrentSelection?.Any() != true)
            return;

        var patient = e.CurrentSelection.First() as PatientQueueModel;
        await Navigation.PushAsync(new PatientTabbedView(patient.PatientId, patient.Patient.LastName,
            patient.Patient.FirstName, NotificationRedirection.Patient));
        ((CollectionView)sender).SelectedItem = null;
    }

    private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        // Does nothing unless the page is bound to a PatientsViewModel.
        if(BindingContext is not PatientsViewModel patientVm)
            return;

        patientVm.UpdateQueue();
    }
}
