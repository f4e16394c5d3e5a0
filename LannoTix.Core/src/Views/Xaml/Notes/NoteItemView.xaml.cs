/*
 * Shows one note as a row: it colours the title by whether the bound note is an appointment,
 * builds an icon string from its flags, and passes edit, delete and toggle taps on as events that
 * carry the bound view model. The view model is stored in OnBindingContextChanged, so handlers
 * that fire before a NoteItemViewModel is bound pass null.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Notes;
using LannoTix.Core.Views.UserControls;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.Xaml.Notes;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoteItemView : Border
{
  private NoteItemViewModel _vm;
  public event EventHandler<NoteItemViewModel> EditClicked;
  public event EventHandler<NoteItemViewModel> DeleteClicked;
  public event EventHandler<NoteItemViewModel> ToggleClicked;

  public NoteItemView()
  {
    InitializeComponent();
  }

  protected override void OnBindingContextChanged()
  {
    base.OnBindingContextChanged();
    // Any other context, null included, returns early and leaves _vm holding the previous note.
    if (BindingContext is not NoteItemViewModel vm) return;
    
    TitleLabel.TextColor = vm.IsAppointment ?
      Theme.SecondaryText : MaterialHelper.EnumToColor(MaterialColorEnum.Grey700);

    SetIcons(vm);

    _vm = vm;
  }

  private void SetIcons(NoteItemViewModel vm)
  {
    var icon = string.Empty;
    
    // Icons are joined in a fixed order: agenda, then home, then whatever IntToIcon returns for
    // vm.Icons.
    if (vm.IsVisibleInAgenda)
      icon += AwesomeV6.Icons[AwesomeCharV6.fa_calendar_day];

    if (vm.IsVisibleHome)
      icon += AwesomeV6.Icons[AwesomeCharV6.fa_home];

    icon += IconsHelper.IntToIcon(vm.Icons);

    Icons.Text = icon;
  }

  private async void Edit_OnClicked(object sender, EventArgs e)
  {
    // The tap animation is awaited first, so subscribers hear of the tap only after it finishes.
    await AnimationHelper.TapButtonAnimation(sender);
    EditClicked?.Invoke(sender, _vm);
  }

  private async void Delete_OnClicked(object sender, EventArgs e)
  {
    await AnimationHelper.TapButtonAnimation(sender);
    DeleteClicked?.Invoke(sender, _vm);
  }

  private void PhysicianNoteView_OnToggleClicked(object sender, ViewModels.Ui.IPhysicianNote e)
  {
    // The toggle is passed on at once, with no animation, and carries the note view model rather
    // than the IPhysicianNote argument.
    ToggleClicked?.Invoke(sender, _vm);
  }
}
