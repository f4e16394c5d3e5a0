/*
 * Modal page that adds a slot for a given date and user, driven by the view model held in its
 * binding context. Each appearance re-initializes that view model, and both buttons share one busy
 * flag so taps cannot overlap.
 */
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewSlotView : ContentPageBase
{
    private readonly DateTime _dateTime;
    private readonly NewSlotViewModel _newSlotViewModel;
    /// <summary>
    /// Set while an add or close is running; later taps return at once.
    /// </summary>
    private bool _isLock;
    private readonly string _userId;

    public NewSlotView(DateTime dateTime, string userId)
    {
        _userId = userId;
        _dateTime = dateTime;
        InitializeComponent();
        _newSlotViewModel = (NewSlotViewModel)BindingContext;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        
        await _newSlotViewModel.Initialize(_dateTime, _userId);
    }

    private async void Add_OnClicked(object sender, EventArgs e)
    {
        if (_isLock) return;
        _isLock = true;
        
        // On false the page stays open and the flag is cleared so the user can retry.
        if (await _newSlotViewModel.AddSlot())
        {
            await Navigation.PopModalAsync();
        }

        _isLock = false;
    }

    private async void CloseButton_OnClicked(object sender, EventArgs e)
    {
        if (_isLock) return;
        _isLock = true;

        await Navigation.PopModalAsync();

        _isLock = false;
    }
}
