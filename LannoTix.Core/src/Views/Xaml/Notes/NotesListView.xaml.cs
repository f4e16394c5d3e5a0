/*
 * Code-behind for a notes list page: it takes its view model from the binding context and
 * initializes it with the patient id each time the page appears. Edit and new-note taps push an
 * edit page, and delete asks for confirmation before the view model deletes the note. Tab clicks
 * restyle the tab buttons and re-filter the list through the view model.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Notes;

using NotesViewModel = LannoTix.Core.ViewModels.Notes.NotesViewModel;

namespace LannoTix.Core.Views.Xaml.Notes;

public partial class NotesListView
{
    private readonly Style ActiveTabButtonStyle = (Style)Application.Current!.Resources["TabbedButtonActive"];
    private readonly Style InactiveTabButtonStyle = (Style)Application.Current!.Resources["TabbedButtonInactive"];
    private readonly int _patientId;
    private readonly NotesViewModel _vm;

    public NotesListView()
    {
        InitializeComponent();
        _vm = (NotesViewModel)BindingContext;
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so _vm is already set; a page built without
    /// an id keeps _patientId at 0.
    /// </summary>
    public NotesListView(int patientId) : this()
    {
        _patientId = patientId;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, including the return from a pushed edit page, so the list is
        // reloaded after edits.
        await _vm.Initialize(_patientId);
    }

    private async void NoteItemView_OnEditClicked(object sender, NoteItemViewModel e)
    {
        await Navigation.PushAsync(new CreateOrUpdateNoteView(e.Id, e.IsAppointment));
    }

    private async void NoteItemView_OnDeleteClicked(object sender, NoteItemViewModel e)
    {
        bool confirm;
        if (e.IsAppointment)
        {
			confirm = await DisplayAlert("Supprimer la note du rendez-vous ?", "Le rendez-vous ne sera pas supprimé", "Oui", "Annuler");
		}
        else
        {
			confirm = await DisplayAlert("Supprimer la note ?", "", "Oui", "Annuler");
		}

		// A cancelled dialog returns here, so Delete is only called after "Oui".
		if (confirm is false)
        {
            return;
        }

        await _vm.Delete(e);
    }

    #region Tapped

    private async void NewNote_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new CreateOrUpdateNoteView(_patientId));
    }

    /// <summary>
    /// Gives the clicked button the active style and every other VisualElement child of TabButtons
    /// the inactive one; other children are skipped.
    /// </summary>
    private void SelectTab(VisualElement activeButton)
    {
        activeButton.Style = ActiveTabButtonStyle;
        foreach (var child in TabButtons.Children)
        {
            if (child == activeButton)
            {
                continue;
            }

            if (child is not VisualElement buttonToUpdate)
            {
                continue;
            }

            buttonToUpdate.Style = InactiveTabButtonStyle;
        }
    }

    private async void FilterHomeNotes_OnClicked(object sender, EventArgs e)
    {
        // The style changes before the awaited filter, so the tab switches at once.
        SelectTab((sender as VisualElement)!);
        await _vm.FilterNotes(NoteFilter.Today);
    }

    private async void ShowAllNotes_OnClicked(object sender, EventArgs e)
    {
        SelectTab((sender as VisualElement)!);
        await _vm.FilterNotes(NoteFilter.Mine);
    }

    private async void ShowPatientsNotes_OnClicked(object sender, EventArgs e)
    {
        SelectTab((sender as VisualElement)!);
        await _vm.FilterNotes(NoteFilter.Patients);
    }

    #endregion

    private void NoteItemView_OnToggleClicked(object sender, NoteItemViewModel e)
    {
        // A toggle only asks the list to refresh; no view model call is made.
        NotesList.RaiseUpdateEvent();
    }
}
