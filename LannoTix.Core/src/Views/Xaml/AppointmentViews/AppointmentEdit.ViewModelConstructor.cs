/*
 * Hosts the appointment edit page, binding it to the given view model or a shared empty one. When
 * the model's check list changes, the page rebuilds its check views. Each time the page appears,
 * it starts the model's OnAppearing task without awaiting it.
 */
using AsyncAwaitBestPractices;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Extensions;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentEdit : ContentPage
{
    public AppointmentEdit(AppointmentEditViewModel appointmentEditViewModel)
    {
        InitializeComponent();
        BindingContext = appointmentEditViewModel ?? AppointmentEditViewModel.EmptyEditViewModel;

        // Only a supplied model gets the handler, so the empty fallback never rebuilds checks.
        if (appointmentEditViewModel != null)
        {
            appointmentEditViewModel.PropertyChanged += (_, args) =>
            {
                if (args.PropertyName == nameof(AppointmentEditViewModel.AppointmentCheckDtos))
                {
                    // Clearing first makes a reassigned list replace the old views instead of
                    // appending to them.
                    AppointmentChecks.Children.Clear();
                    appointmentEditViewModel.AppointmentCheckDtos.ForEach(dto =>
                    {
                        var appointmentCheck = ServiceHelper.GetRequiredService<AppointmentCheck>();
                        appointmentCheck.BindingContext = dto;
                        AppointmentChecks.Children.Add(appointmentCheck);
                    });
                }
            };
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        (BindingContext as AppointmentEditViewModel)!.OnAppearing().SafeFireAndForget();
    }
}
