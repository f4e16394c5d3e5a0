/*
 * A tappable summary card for one note that shows its title, or its message when there is no
 * title, along with its icons and a background color derived from the note color. SetNote must be
 * called first, because tapping before that does nothing; after it, a tap plays an animation and
 * then opens the note editor.
 */
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Converters;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.Xaml.Notes;

namespace LannoTix.Core.Views.Xaml.Agenda.Header;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoteHeaderSummaryView: Border
{
    private INote? _note;

    public NoteHeaderSummaryView()
    {
        InitializeComponent();
    }

    public void SetNote(INote note, int maxLines)
    {
        _note = note;
        // Caps how many lines the summary label may take.
        Label.MaxLines = maxLines;
        NoteSummary.Text = !string.IsNullOrEmpty(note.Title) ? note.Title : note.Message;
        
        Icons.Text = IconsHelper.IntToIcon(note.Icons);
        BackgroundColor = SlotColorBackgroundConverter.SlotColorToBackgroundColor(note.Color);
    }

    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        if (_note == null)
        {
            return;
        }
        
        // The animation finishes before the editor page is pushed.
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new CreateOrUpdateNoteView(_note.Id, false));
    }
}
