/*
 * Drives a CPS card-reading page by forwarding user input to a ReadCPSViewModel and reacting to
 * its state. Whenever the view model's CpsState becomes EnterPassword, the password entry is
 * focused after a short delay. A four-character password triggers ReadCPS, and picking a situation
 * button triggers SetSituation. A true result from either runs the SuccessAction set by the host.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.Views.PagesBase;


namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadCPSView : IContentPage
{
    private ReadCPSViewModel? _readCpsViewModel;

    public ReadCPSView()
    {
        InitializeComponent();
    }

    protected override async void OnBindingContextChanged()
    {
        if(BindingContext is ReadCPSViewModel vm)
        {
            // Unhooks the previous view model first so that a replaced binding context stops
            // triggering focus on this page.
            if (_readCpsViewModel is not null) _readCpsViewModel.PropertyChanged -= ReadCpsViewModelOnPropertyChanged;
            _readCpsViewModel =  vm;
            _readCpsViewModel.PropertyChanged += ReadCpsViewModelOnPropertyChanged;
            await PasswordFocus();
        }
        
        base.OnBindingContextChanged();
    }

    private async void ReadCpsViewModelOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only CpsState changes matter here; any other property notification is ignored.
        if (e.PropertyName != nameof(_readCpsViewModel.CpsState)) return;
        await PasswordFocus();
    }

    public string Title => "Lecture CPS";

    private PageBase? pageBase;
    public PageBase? Page
    {
        get => pageBase;
        set
        {
            if (Equals(pageBase, value)) return;
            pageBase = value;
            OnPropertyChanged();
        }
    }

    public async Task OnAppearing()
    {
        if (_readCpsViewModel is null) return;
        await _readCpsViewModel.InitializeCps();
        await PasswordFocus();
    }

    private async Task PasswordFocus()
    {
        if (_readCpsViewModel.CpsState != ReadCpsState.EnterPassword) return;
        // The state is checked once, before the one-second wait, and is not checked again before
        // focusing.
        await Task.Delay(1000);
        PasswordEntry.FocusText();
    }

    private Func<Task>? actionSuccess;
    public Func<Task> SuccessAction
    {
        get => actionSuccess;
        set
        {
            if (Equals(actionSuccess, value)) return;
            actionSuccess = value;
            OnPropertyChanged();
        }
    }

    private async void Password_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        await SetPassword(e.NewTextValue);
    }

    public void FocusPassword()
    {
        PasswordEntry.Entry.Focus();
    }

    public async Task SetPassword(string password)
    {
        if (string.IsNullOrEmpty(password)) return;
        // Reading starts only at exactly four characters: "123" returns early, while "1234" calls
        // ReadCPS.
        if (password.Length != 4) return;
        var resultSet = await _readCpsViewModel.ReadCPS();
        await ExitMethod(resultSet);
    }

    private async void SituationButton_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // The tapped button's BindingContext is cast directly to SituationPS, so each situation
        // button must be bound to a SituationPS item.
        var btn = (SituationPS)(sender as VisualElement).BindingContext;
        var resultSet = _readCpsViewModel.SetSituation(btn);
        await ExitMethod(resultSet);
    }

    private Task ExitMethod(bool result)
    {
        // A false result keeps the page as it is; only a true result runs SuccessAction.
        if (!result) return Task.CompletedTask;
        if(SuccessAction is not null) return SuccessAction();
        return Task.CompletedTask;
    }

    private async void BackButton_OnClicked(object? sender, EventArgs e)
    {
        // Navigation happens only after the host has assigned Page.
        if(Page is not null) await Page.ShellBackTo<CardsHomeView>();
    }
}
