/*
 * Offers a choice of scheduling actions for one date and user: each tap handler awaits a button
 * animation, then pushes another page built from the stored date and user id.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.PagesBase;
using System;

namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewSlotDispatcher : ContentPageBase
{
    private readonly DateTime _dateTime;
    private readonly string _userId;

    public NewSlotDispatcher(DateTime date, string userId)
    {
        _userId = userId;
        InitializeComponent();
        // The binding context is read only after InitializeComponent, and the cast throws if it is
        // not a NewSlotDispatcherViewModel.
        var vm = (ViewModels.Agenda.NewSlotDispatcherViewModel)BindingContext;
        // The view model shows the date, while the field keeps it for the tap handlers.
        _dateTime = vm.DateTime = date;

        AddPopModalToolbarItem();
    }

    async void AssignWeek_OnTapped(object sender, EventArgs e)
    {
        // Navigation waits until the animation completes.
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new AssignWeek(_dateTime, _userId));
    }

    async void NewSlot_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new NewSlotView(_dateTime, _userId));
    }

    async void AddPatient_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new NewSlotAddPatientView(_dateTime, _userId, false));
    }
    async void AddPrivate_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // Differs from the patient handler only in passing true.
        await Navigation.PushAsync(new NewSlotAddPatientView(_dateTime, _userId, true));
    }
}
