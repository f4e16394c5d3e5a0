/*
 * Code-behind for a popup page where the user picks appointment slots, working against a view
 * model shared with the caller. Dragging the range slider hides the hours panel, and ending the
 * drag asks the view model to regroup appointments. Tapping a day fills a four-column grid with
 * one cell per appointment, then slides the panel up. The buttons hide the panel, refresh the view
 * model, or commit or drop the selection and close the modal. The property-changed handler is
 * attached in OnAppearing and detached in OnDisappearing, so it is only subscribed while the page
 * is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.AppointmentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSlotModalView : PopupPage
    {
        private readonly NewAppointmentViewModel _newAppointmentViewModel;

        public SelectSlotModalView(NewAppointmentViewModel vm)
        {
            _newAppointmentViewModel = vm;
            // The binding context is set before InitializeComponent, so the XAML bindings find the
            // view model when they are created.
            BindingContext = vm;

            InitializeComponent();

            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                SyncButton.WidthRequest = 50;
                CheckAwesome.WidthRequest = 50;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _newAppointmentViewModel.PropertyChanged += NewAppointmentViewModelOnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _newAppointmentViewModel.PropertyChanged -= NewAppointmentViewModelOnPropertyChanged;
        }

        private void NewAppointmentViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void RangeSlider_OnDragCompleted(object sender, EventArgs e)
        {
            _newAppointmentViewModel.GenerateAppointmentGroups();
        }

        private async void RangeSlider_OnDragStarted(object sender, EventArgs e)
        {
            await ShowAppointmentsPanel(false);
        }

        private async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the list selection below raises this event again with a null item, and that
            // call ends here.
            if (e.SelectedItem == null)
            {
                return;
            }
            var selected = (AppointmentGroup)e.SelectedItem;
            // Resetting the selection lets the same day be tapped again and still raise the event.
            AppointmentDaysListView.SelectedItem = null;
            SelectedDateLabel.Text = selected.Date.ToString("dddd d MMMM");

            // remove any previous cell
            HoursGrid.Children.Clear();
            // Children and rows are both cleared, so cells from the previously chosen day do not
            // remain.
            HoursGrid.RowDefinitions.Clear();
            // populate hours grid
            List<Appointment> appointments = selected.Appointments;
            // The row count is rounded up, so a partial last row still gets a row: 9 appointments
            // give 9 / 4 = 2, remainder 1, so 3 rows.
            var rowCount = appointments.Count / 4;

            if (appointments.Count % 4 > 0)
            {
                rowCount++;
            }

            for (var i = 0; i < rowCount; i++)
            {
                HoursGrid.RowDefinitions.Add(new RowDefinition() { Height = 40 });
                var c = new Cells.AppointmentCell(AppointmentsPanel, _newAppointmentViewModel);
                // Column 0 needs no bounds check because i is below rowCount, so i * 4 is below
                // the appointment count. Columns 1 to 3 may run past the end and go through
                // AddAppointmentCell.
                c.SetAppointment(appointments[i * 4], selected);
                HoursGrid.Add(c, 0, i);
                AddAppointmentCell(appointments, i, selected, 1);
                AddAppointmentCell(appointments, i, selected, 2);
                AddAppointmentCell(appointments, i, selected, 3);
            }

            await ShowAppointmentsPanel(true);
        }

        private void AddAppointmentCell(List<Appointment> appointments, int i, AppointmentGroup appointmentGroup, int left)
        {
            // The list index is row * 4 + column. With 9 appointments, row 2 column 1 gives index
            // 9, which is out of range, so that cell is skipped.
            var current = (i * 4) + left;
            if (current >= appointments.Count)
            {
                return;
            }

            var c = new Cells.AppointmentCell(AppointmentsPanel, _newAppointmentViewModel);
            c.SetAppointment(appointments[current], appointmentGroup);
            HoursGrid.Add(c, left, i);
        }

        private async void HideAppointmentHoursSelectionButton_OnClicked(object sender, EventArgs e)
        {
            await ShowAppointmentsPanel(false);
        }

        private async void RefreshAppointmentsButton_OnClicked(object sender, EventArgs e)
        {
            // The panel slides away before the reload, so it does not show cells for stale groups.
            await ShowAppointmentsPanel(false);
            await _newAppointmentViewModel.Refresh();
        }

        private async void ValidateSlotsSelectionButton_OnClicked(object sender, EventArgs e)
        {
            // This commits the chosen slots before the modal closes. Cancel instead clears them.
            _newAppointmentViewModel.UpdateSelectedSlots();
            await Navigation.PopModalAsync();
        }

        private async void CancelSlotsSelectionButton_OnClicked(object sender, EventArgs e)
        {
            _newAppointmentViewModel.UnSelectSlots();
            await Navigation.PopModalAsync();
        }

        private async Task ShowAppointmentsPanel(bool show)
        {
            // Showing starts the panel one page height below its place and animates it to 0 over
            // 250 ms. Hiding animates it back down. If an animation throws, the panel is set
            // straight to the target position.
            var pageHeight = Application.Current.MainPage.Height;
            if (show)
            {
                AppointmentsPanel.TranslationY = pageHeight;
                AppointmentsPanel.IsVisible = true;
                try
                {
                    await AppointmentsPanel.TranslateTo(0, 0, 250);
                }
                catch (Exception)
                {
                    AppointmentsPanel.TranslationY = 0;
                }
            }
            else
            {
                try
                {
                    await AppointmentsPanel.TranslateTo(0, pageHeight, 250);
                }
                catch (Exception)
                {
                    AppointmentsPanel.TranslationY = pageHeight;
                }
                // Visibility is turned off only after the slide-down, so the panel stays visible
                // while it moves.
                AppointmentsPanel.IsVisible = false;
            }
        }
    }
}
