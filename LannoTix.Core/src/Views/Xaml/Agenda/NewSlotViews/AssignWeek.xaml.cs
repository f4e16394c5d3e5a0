/*
 * Modal page that, each time it appears, loads its view model with the given date and user id; the
 * button sends it and closes the page only when sending succeeds.
 */
using System;
using Microsoft.Maui.Controls;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.ViewModels.Agenda;

namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;

public partial class AssignWeek : ContentPageBase
{
    private readonly AssignWeekViewModel _assignWeekViewModel;
    private readonly string _userId;
    private readonly DateTime _dateTime;
    
    public AssignWeek(DateTime dateTime, string userId)
    {
        _userId = userId;
        _dateTime = dateTime;
        InitializeComponent();
        // Must follow InitializeComponent, which supplies the BindingContext cast here.
        _assignWeekViewModel = (AssignWeekViewModel)BindingContext;
        AddPopModalToolbarItem();
    }

    protected override async void OnAppearing()
    {
        await _assignWeekViewModel.Initialize(_dateTime, _userId);
        base.OnAppearing();
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        if (await _assignWeekViewModel.Send())
        {
            await Navigation.PopModalAsync();
        }
    }
    
    private void DatePicker_OnDateSelected(object sender, EventArgs e)
    {
        // Null-conditional because the date event can fire before the constructor assigns the view
        // model.
        _assignWeekViewModel?.CheckBankHolidays();
    }
}
