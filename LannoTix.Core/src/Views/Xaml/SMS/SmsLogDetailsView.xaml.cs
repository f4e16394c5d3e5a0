/*
 * Shows the details of one SMS trace. The view model comes from the XAML binding context and is
 * initialized with the trace id each time the page appears. While the page is visible, changes to
 * its SmsBulkLog are turned into day and hour text. Selecting a list row opens that row's
 * appointment, unless the row is an office item or has no appointment.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Sms;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;

namespace LannoTix.Core.Views.Xaml.SMS;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SmsLogDetailsView : ContentPageBase
{
    private readonly int _smsTraceId;
    private readonly SmsLogDetailsViewModel _smsLogDetailsViewModel;

    public SmsLogDetailsView(int smsTraceId) : base()
    {
        _smsTraceId = smsTraceId;
        this.InitializeComponent();
        // The view model is whatever InitializeComponent set as BindingContext, and the cast
        // throws if it is another type.
        _smsLogDetailsViewModel = (SmsLogDetailsViewModel) this.BindingContext;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Subscribing before Initialize lets the handler catch the SmsBulkLog change raised while
        // loading; OnDisappearing unsubscribes.
        _smsLogDetailsViewModel.PropertyChanged += SmsLogDetailsViewModelOnPropertyChanged;
        await _smsLogDetailsViewModel.Initialize(_smsTraceId);
    }

    protected override void OnDisappearing()
    {
        _smsLogDetailsViewModel.PropertyChanged -= SmsLogDetailsViewModelOnPropertyChanged;
        base.OnDisappearing();
    }

    private void SmsLogDetailsViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_smsLogDetailsViewModel.SmsBulkLog))
        {
            var smsBulkLog = _smsLogDetailsViewModel.SmsBulkLog;
            // A null log leaves the previous date and hour text unchanged.
            if (smsBulkLog == null)
                return;
            var date = smsBulkLog.Date;
            // A two-digit year is appended only when the log date falls outside the current year.
            DateSpan.Text = date.ToString(date.Year == DateTime.Now.Year ? "dddd d MMM" : "dddd d MMM yy");
            HourSpan.Text = date.ToString("HH:mm");
        }
    }
    
    private async void ListView_OnItemSelected(object? sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null) return;
        if (e.SelectedItem is not SmsLogItem smsLogItem) return;
        if (smsLogItem.IsOffice) return;
        var appointment = smsLogItem.Appointment;
        if (appointment == null) return;
        // A missing PatientId is passed as 0. After the push, the selection is cleared so the same
        // row can be picked again.
        await Navigation.PushAsync(new AppointmentTabbedView(appointment.Id, appointment.PatientId ?? 0, false));
        ((ListView)sender!).SelectedItem = null;
    }
}
