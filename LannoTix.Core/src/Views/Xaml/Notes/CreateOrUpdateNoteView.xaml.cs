/*
 * Code-behind for a page that creates or edits a note. The constructor used decides how it loads:
 * a positive note id loads that note on first appearance, otherwise the view model initializes for
 * a patient id, which may be preset with agenda data. The three button handlers share one lock
 * flag, so taps are ignored while any of them is running.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Notes;

namespace LannoTix.Core.Views.Xaml.Notes;

public partial class CreateOrUpdateNoteView
{
    private readonly int _noteId;
    private readonly bool _isAppointment;
    private readonly int _patientId;
    private readonly CreateOrUpdateNoteViewModel _createOrUpdateNoteViewModel;
    private bool _isInitialized;
    private bool _isLock;

    public CreateOrUpdateNoteView()
    {
        InitializeComponent();
        // The cast expects the XAML to set a CreateOrUpdateNoteViewModel as BindingContext; every
        // other constructor chains here first, so the field is set before they use it.
        _createOrUpdateNoteViewModel = (CreateOrUpdateNoteViewModel)BindingContext;
    }

    public CreateOrUpdateNoteView(int patientId) : this()
    {
        _patientId = patientId;
    }

    public CreateOrUpdateNoteView(int noteId, bool isAppointment) : this()
    {
        _noteId = noteId;
        _isAppointment = isAppointment;
    }
    
    public CreateOrUpdateNoteView(DateTime date, string physicianId) : this()
    {
        _createOrUpdateNoteViewModel.Date = date;
        _createOrUpdateNoteViewModel.ShowInAgenda = true;
        _createOrUpdateNoteViewModel.PhysicianId = physicianId;
    }
    protected override async void OnAppearing()
    {
        // OnAppearing fires again when navigating back to this page; the flag stops the note from
        // being reloaded.
        if (_isInitialized)
        {
            return;
        }
        _isInitialized = true;
        // The patient-id and date constructors leave _noteId at 0, so they take the Initialize
        // branch.
        if (_noteId > 0)
        {
            await _createOrUpdateNoteViewModel.InitializeNote(_noteId, _isAppointment);
        }
        else
        {
            await _createOrUpdateNoteViewModel.Initialize(_patientId);
        }

        base.OnAppearing();
    }
    
    private async void BackButton_OnClicked(object sender, EventArgs e)
    {
        if (_isLock)
        {
            return;
        }
        _isLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PopAsync();
        _isLock = false;
    }
    
    private async void SendButton_OnClicked(object sender, EventArgs e)
    {
        if (_isLock)
        {
            return;
        }
        _isLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        // A false result keeps the page open so the user can correct and retry.
        if (await _createOrUpdateNoteViewModel.Send())
        {
            await Navigation.PopAsync();
        }
        _isLock = false;
    }

    private async void DeleteButton_OnClicked(object sender, EventArgs e)
    {
        if (_isLock)
        {
            return;
        }
        _isLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        if (await _createOrUpdateNoteViewModel.Delete())
        {
            await Navigation.PopAsync();
        }
        _isLock = false;
    }
}
