/*
 * Fills an agenda header with one day's appointment tallies and its notes. SetInfo stores the day
 * model, sorts non-private appointments into four status groups, sets each count both on a
 * change-notifying property and directly on a label, then rebuilds the notes panel. The new-note
 * button reads the stored model's date and user, so it does nothing until SetInfo has run.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Views.Xaml.Notes;

namespace LannoTix.Core.Views.Xaml.Agenda.Header;

public partial class AgendaHeaderView
{
    /// <summary>
    /// Null until SetInfo is first called; NewNote_OnClicked checks for that.
    /// </summary>
    private AgendaDayModel _model;

    public AgendaHeaderView()
    {
        this.InitializeComponent();
    }

    private int _availableCount;
    public int AvailableCount
    {
        get => _availableCount;
        private set
        {
            // PropertyChanged is raised only when the count actually changes, so repeated SetInfo
            // calls with equal totals notify nothing.
            if (_availableCount == value)
                return;
            _availableCount = value;
            OnPropertyChanged(nameof(AvailableCount));
        }
    }

    private int _toBeConfirmedCount;
    public int ToBeConfirmedCount
    {
        get => _toBeConfirmedCount;
        private set
        {
            if (_toBeConfirmedCount == value)
                return;
            _toBeConfirmedCount = value;
            OnPropertyChanged(nameof(ToBeConfirmedCount));
        }
    }

    private int _confirmedCount;
    public int ConfirmedCount
    {
        get => _confirmedCount;
        private set
        {
            if (_confirmedCount == value)
                return;
            _confirmedCount = value;
            OnPropertyChanged(nameof(ConfirmedCount));
        }
    }

    private int _cancelledCount;
    public int CancelledCount
    {
        get => _cancelledCount;
        private set
        {
            if (_cancelledCount == value)
                return;
            _cancelledCount = value;
            OnPropertyChanged(nameof(CancelledCount));
        }
    }
    public void SetInfo(AgendaDayModel model)
    {
        _model = model;
        // Private appointments are left out of every tally, and a status not named in any of the
        // four groups is counted nowhere.
        AvailableCount = model.Appointments.Count(x => x.Status == AppointmentStatus.Available && x.IsPrivate == false);
        // ToBeCancelled appointments are counted with those still awaiting confirmation.
        ToBeConfirmedCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.ToBeConfirmed || x.Status == AppointmentStatus.ToBeCancelled) && x.IsPrivate == false);
        ConfirmedCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.Confirmed || x.Status == AppointmentStatus.Present || x.Status == AppointmentStatus.InWaitingRoow) && x.IsPrivate == false);
        CancelledCount = model.Appointments.Count(x => (x.Status == AppointmentStatus.Cancelled || x.Status == AppointmentStatus.Absent) && x.IsPrivate == false);
        SlotsAvailable.Text = AvailableCount.ToString();
        SlotsToConfirm.Text = ToBeConfirmedCount.ToString();
        ConfirmedSlots.Text = ConfirmedCount.ToString();
        CancelledSlots.Text = CancelledCount.ToString();
        // Clearing first makes each SetInfo call replace the previous notes instead of appending
        // to them.
        Notes.Children.Clear();

        var notesCount = model.Notes.Count();
        if (notesCount > 0)
        {
            // One or two notes each get 2 passed to SetNote; three or more each get 1.
            var dayPerNote = notesCount <= 2 ? 2 : 1;
            foreach (var note in model.Notes)
            {
                var element = new NoteHeaderSummaryView();
                element.SetNote(note, dayPerNote);
                Notes.Add(element);
            }    
        }
    }

    private async void NewNote_OnClicked(object? sender, EventArgs e)
    {
        if (_model == null)
            return;
        await AnimationHelper.TapButtonAnimation(sender);
        // Opens the note editor for the stored day's date and user.
        await Navigation.PushAsync(new CreateOrUpdateNoteView(_model.Date, _model.UserId));
    }
}
