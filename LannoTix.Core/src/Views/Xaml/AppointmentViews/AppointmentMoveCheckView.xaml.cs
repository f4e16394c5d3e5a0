/*
 * Displays a move check for one appointment as a Grid with a source panel and a target panel, and
 * lets the user mark that appointment as not to be moved. Colors and the target icon come from the
 * bound AppointmentMoveCheckDTO: the source panel from its Status, the target panel and icon from
 * its Reason. Tapping animates the check box and then flips the DTO's DontMove flag, and the
 * switch is set to match.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.Xaml.AppointmentViews
{
    public partial class AppointmentMoveCheckView : Grid
    {
        public AppointmentMoveCheckView()
        {
            InitializeComponent();
            // While the BindingContext is still null this returns at once, so the colors are
            // actually applied from OnBindingContextChanged.
            this.SetColors();
        }

        
        private void SetColors()
        {
            // Any context that is not an AppointmentMoveCheckDTO leaves the current colors
            // unchanged.
            if (this.BindingContext == null || this.BindingContext is not AppointmentMoveCheckDTO vm)
                return;

            if (FromPanel == null)
                return;

            FromPanel.BackgroundColor = Dictionaries.AppointmentStatusBackgroundColor(vm.Status, SlotColor.Blue, false);
            // The Reason chooses the target color and icon: only Ok gets circle_check, and every
            // other reason gets a plain circle.
            switch (vm.Reason)
            {
                case CheckError.HasAppointmentToBeConfirmed:
                    ToPanel.BackgroundColor = Color.FromArgb("#64B5F6");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle;
                    break;
                case CheckError.HasPrivate:
                    ToPanel.BackgroundColor = Color.FromArgb("#66BB6A");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle;
                    break;
                case CheckError.HasPrivateToBeConfirmed:
                    ToPanel.BackgroundColor = Color.FromArgb("#81C784");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle;
                    break;
                case CheckError.Ok:
                    ToPanel.BackgroundColor = Color.FromArgb("#66BB6A");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle_check;
                    break;
                case CheckError.Holiday:
                    ToPanel.BackgroundColor = Color.FromArgb("#BDBDBD");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle;
                    break;
                case CheckError.HasAppointment:
                // HasAppointment and any reason not listed above share this blue.
                default:
                    ToPanel.BackgroundColor = Color.FromArgb("#42A5F5");
                    ToIcon.Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.circle;
                    break;
            }
        }
        

        protected override void OnBindingContextChanged()
        {
            // Colors are recomputed on every context change, so the view follows whichever item is
            // bound.
            this.SetColors();
            base.OnBindingContextChanged();
        }


        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            var vm = this.BindingContext as AppointmentMoveCheckDTO;
            if (vm == null)
                return;

            
            // The flag is flipped only after the animation completes.
            await this.CheckBox.Animate();

            // The switch mirrors the DTO: for example, DontMove false becomes true and the switch
            // shows as on.
            vm.DontMove = !vm.DontMove;
            this.CheckBox.IsToggled = vm.DontMove;
        }
    }
}
