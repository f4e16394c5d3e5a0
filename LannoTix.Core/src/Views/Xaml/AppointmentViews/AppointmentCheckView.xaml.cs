/*
 * Styles one appointment-check row from an AppointmentCheckDTO and lets a tap flip one of its two
 * flags. When the binding context changes, Reason picks the two box colours, the type icon and the
 * label text. HasEmptySlotWithAsset shows and toggles KeepAssets, while every other reason,
 * including unlisted ones, goes through DontAddAppointmentSettings and toggles DontAdd. The tap
 * handler repeats the same split, so the checkbox icon matches the flag the row shows.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Dto;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppointmentCheckView
{
    public AppointmentCheckView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        // If the new context is null or not an AppointmentCheckDTO, the visuals keep whatever the
        // previous context set.
        if (BindingContext is AppointmentCheckDTO vm)
        {
            switch (vm.Reason)
            {
                case CheckError.HasEmptySlotWithAsset:
                    IconBox.Color = Color.FromArgb("#7B1FA2");
                    MessageBox.Color = Color.FromArgb("#8E24AA");
                    TypeIcon.Icon = AwesomeCharV6.TimesCircleRegular;
                    CheckLabel.Text = "Garder les réservations";
                    CheckIcon.Icon = vm.KeepAssets ? AwesomeCharV6.SquareCheckRegular : AwesomeCharV6.SquareX;
                    break;
                case CheckError.HasAppointmentToBeConfirmed:
                    IconBox.Color = Color.FromArgb("#42A5F5");
                    MessageBox.Color = Color.FromArgb("#64B5F6");
                    DontAddAppointmentSettings(vm);
                    break;
                case CheckError.HasPrivate:
                    IconBox.Color = Color.FromArgb("#4CAF50");
                    MessageBox.Color = Color.FromArgb("#66BB6A");
                    DontAddAppointmentSettings(vm);
                    break;
                case CheckError.HasPrivateToBeConfirmed:
                    IconBox.Color = Color.FromArgb("#66BB6A");
                    MessageBox.Color = Color.FromArgb("#81C784");
                    DontAddAppointmentSettings(vm);
                    break;
                case CheckError.NoSlotAvailable:
                    IconBox.Color = Color.FromArgb("#F57C00");
                    MessageBox.Color = Color.FromArgb("#FB8C00");
                    DontAddAppointmentSettings(vm);
                    break;
                case CheckError.Holiday:
                    IconBox.Color = Color.FromArgb("#9E9E9E");
                    MessageBox.Color = Color.FromArgb("#BDBDBD");
                    DontAddAppointmentSettings(vm);
                    break;
                // Any reason not named above falls here, so it still gets the blue pair and a
                // working DontAdd toggle.
                default:
                    IconBox.Color = Color.FromArgb("#2196F3");
                    MessageBox.Color = Color.FromArgb("#42A5F5");
                    DontAddAppointmentSettings(vm);
                    break;
            }
        }

        base.OnBindingContextChanged();
    }

    private void DontAddAppointmentSettings(AppointmentCheckDTO vm)
    {
        TypeIcon.Icon = AwesomeCharV6.PlusCircleRegular;
        // IsWeekAssignation changes only the wording; the flag shown is DontAdd either way.
        CheckLabel.Text = vm.IsWeekAssignation ? "Ne pas mettre de disponibilités" : "Ne pas mettre le rendez vous";
        CheckIcon.Icon = vm.DontAdd ? AwesomeCharV6.SquareCheckRegular : AwesomeCharV6.SquareX;
    }

    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        var bindingContext = this.BindingContext;

        if (!(bindingContext is AppointmentCheckDTO vm))
            return;

        // The flag flips only after the tap animation has been awaited.
        await AnimationHelper.TapButtonAnimation(sender);

        if (vm.Reason == CheckError.HasEmptySlotWithAsset)
        {
            vm.KeepAssets = !vm.KeepAssets;
            // The icon is set directly here rather than waiting for a context change, so the
            // checkbox shows the flipped flag at once.
            CheckIcon.Icon = vm.KeepAssets ? AwesomeCharV6.SquareCheckRegular : AwesomeCharV6.SquareX;
            return;
        }

        // This must match OnBindingContextChanged, where every reason other than
        // HasEmptySlotWithAsset shows DontAdd.
        vm.DontAdd = !vm.DontAdd;
        CheckIcon.Icon = vm.DontAdd ? AwesomeCharV6.SquareCheckRegular : AwesomeCharV6.SquareX;
    }
}
