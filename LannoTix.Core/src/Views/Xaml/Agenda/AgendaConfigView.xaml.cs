/*
 * Shows a popup whose top element is a calendar tied to the agenda view model. Before the calendar
 * refreshes, it gets month statistics from the appointment repository for the shown date, the
 * selected statistic type and the view model's user. When the view model raises a change to its
 * navigation bar stats, the calendar's statistics are refreshed. Choosing a date navigates the
 * agenda there and closes the popup, and closing unsubscribes from the view model.
 */
using Mobile.Core.Helpers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaConfigView : PopupPage
{
    private CalendarView? _calendarWithStatistics;
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
    private readonly AgendaViewModel _agendaViewModel;

    public AgendaConfigView(AgendaViewModel agendaViewModel)
    {
        _agendaViewModel = agendaViewModel;
        // This subscription is removed in OnClose; while it stays, the view model keeps a
        // reference to this popup and its handler.
        _agendaViewModel.PropertyChanged += AgendaViewModelOnPropertyChanged;
        BindingContext = agendaViewModel;
        InitializeComponent();
        // InitializeCalendar also assigns the field itself, so the event handlers can use it with
        // the null-forgiving operator.
        _calendarWithStatistics = InitializeCalendar();
        StackLayout.Children.Insert(0, _calendarWithStatistics);
    }

    private async void AgendaViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AgendaViewModel.AgendaNavigationBarStats))
            await _calendarWithStatistics!.RefreshStatistics(_agendaViewModel.AgendaNavigationBarStats);
    }

    private CalendarView InitializeCalendar()
    {
        _calendarWithStatistics = new CalendarView { BindingContext = _agendaViewModel };
        _calendarWithStatistics.BeforeRefreshing += (calendar, date) =>
        {
            var task = _appointmentRepository.MonthStatistics(date, calendar.SelectedStatisticType, _agendaViewModel.UserId);
            // Waits for the query so Statistics is set before the handler returns.
            task.Wait();
            _calendarWithStatistics.Statistics = task.Result;
        };
        _calendarWithStatistics.SetBinding(CalendarView.CurrentDateProperty, nameof(CalendarView.CurrentDate));
        _calendarWithStatistics.DateSelected += CalendarWithStatisticsOnDateSelected;
        // iOS gets only a left margin of 10; other platforms get 10 on both left and right.
        _calendarWithStatistics.Margin = Microsoft.Maui.Controls.Device.RuntimePlatform == "iOS" ? new Thickness(10, 0, 0, 0) : new Thickness(10, 0);
        return _calendarWithStatistics;
    }

    private async void CalendarWithStatisticsOnDateSelected(CalendarView calendar, bool hasSelectedDate, System.DateTime date)
    {
        // When no date is selected, the popup stays open and nothing is navigated.
        if (!hasSelectedDate)
        {
            return;
        }

        // Navigation finishes before the popup closes.
        await _agendaViewModel.NavigateToDate(date);

        await OnClose();
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await OnClose();
    }

    protected override Task OnClose()
    {
        _agendaViewModel.PropertyChanged -= AgendaViewModelOnPropertyChanged;
        return base.OnClose();
    }
}
