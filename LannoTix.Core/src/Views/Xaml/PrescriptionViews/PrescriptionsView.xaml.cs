/*
 * Code-behind whose edit-button handler opens an edit page for the tapped row's prescription, then
 * animates the button.
 */
using System;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Views.Xaml.PrescriptionViews;

public partial class PrescriptionsView
{
    public PrescriptionsView()
    {
        InitializeComponent();
    }

    private async void PrescriptionEditButton_OnClicked(object sender, EventArgs e)
    {
        // The prescription id comes from the button's binding context; if that context isn't an
        // AppointmentPrescription, .Value throws InvalidOperationException.
        var view = new PrescriptionEditView((((sender as VisualElement)?.BindingContext as AppointmentPrescription)?.PrescriptionId)!.Value);
        await Navigation.PushAsync(view);
        await AnimationHelper.TapButtonAnimation(sender);
    }
}
