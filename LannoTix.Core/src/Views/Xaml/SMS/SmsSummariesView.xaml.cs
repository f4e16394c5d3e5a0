/*
 * Shows appointment summaries for SMS, using the view model taken from the XAML binding context.
 * The first appearance runs Initialize once, and later date or picker changes run it again. While
 * the page is visible, a timer calls RefreshDates every ten seconds and stops when the page
 * disappears. Tapping an item toggles its selection in the SMS app; otherwise it selects the item
 * and sends it at once.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Sms;

namespace LannoTix.Core.Views.Xaml.SMS;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SmsSummariesView
{
    #region Properties

    private readonly SmsSummariesViewModel _summariesViewModel;
    private readonly System.Timers.Timer _timer;
    private bool _isInitialized;

    #endregion
    
    #region Constructor

    public SmsSummariesView()
    {
        InitializeComponent();
        _summariesViewModel = (SmsSummariesViewModel)BindingContext;
        _timer = new System.Timers.Timer();
        // Elapsed runs on a thread-pool thread, not the UI thread.
        _timer.Elapsed += (_, _) => _summariesViewModel.RefreshDates();
        _timer.Interval = 10000;
    }

    #endregion

    #region Methods

    protected override async void OnAppearing()
    {
        if (!_isInitialized)
        {
            // The flag is set before the await, so appearing again mid-load cannot start a second
            // Initialize.
            _isInitialized = true;
            await _summariesViewModel.Initialize();
        }
        _timer.Start();
        base.OnAppearing();
    }
    protected override void OnDisappearing()
    {
        _timer.Stop();   
        base.OnDisappearing();
    }

    #endregion
    
    #region Events

    private async void SendAllButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _summariesViewModel.SendAll();
    }
    private async void FrameDatePicker_OnDateSelected(object sender, EventArgs e)
    {
        // Guards against the event firing before the constructor assigns the field.
        if (_summariesViewModel == null) return;
        
        await _summariesViewModel.Initialize();
    }
    private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        if (_summariesViewModel == null) return;
        await _summariesViewModel.Initialize();
    }
    private void SelectAllTapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        // Changing IsChecked in code also raises SelectAll_OnCheckedChanged, so CheckAllItems
        // receives the same value twice.
        SelectAll.IsChecked = !SelectAll.IsChecked;
        _summariesViewModel.CheckAllItems(SelectAll.IsChecked);
    }
    private void SelectAll_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        _summariesViewModel.CheckAllItems(e.Value);
    }
    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        // The tapped element's binding context must be the selection wrapper; otherwise the cast
        // throws.
        var item = (SelectionViewModel<PatientAppointmentSummary>)(sender as VisualElement)!.BindingContext!;
        if (AppConfigMobile.IsSmsApp)
        {
            item.IsSelected = !item.IsSelected;
        }
        else
        {
            item.IsSelected = true;
            await _summariesViewModel.SendSms(item);
        }
    }

    #endregion
}
