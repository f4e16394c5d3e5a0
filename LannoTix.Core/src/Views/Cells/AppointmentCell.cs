using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.ViewModels.Appointments;

namespace LannoTix.Core.Views.Cells;

/// <summary>
/// Case horaire d'un créneau libre dans le choix des créneaux : un toucher sélectionne ou
/// désélectionne le créneau et met à jour le résumé de sa journée. Le panneau des heures et le
/// view model de la prise de rendez-vous sont ceux de la page qui l'affiche.
/// </summary>
public class AppointmentCell : ContentView
{
    private readonly Label _hourLabel;
    private Appointment _appointment;
    private AppointmentGroup _appointmentGroup;

    public AppointmentCell(StackLayout appointmentsPanel, NewAppointmentViewModel viewModel)
    {
        _hourLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Content = _hourLabel;
        Margin = new Thickness(2);

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += (s, e) => ToggleSelection();
        GestureRecognizers.Add(tapGesture);
    }

    public void SetAppointment(Appointment appointment, AppointmentGroup appointmentGroup)
    {
        _appointment = appointment;
        _appointmentGroup = appointmentGroup;
        _hourLabel.Text = appointment.StartDateTime.ToString("HH:mm");
        SetColors();
    }

    private void ToggleSelection()
    {
        if (_appointment == null)
            return;

        _appointment.IsSelected = !_appointment.IsSelected;
        _appointmentGroup?.SetDescription();
        _appointmentGroup?.UpdateUi();
        SetColors();
    }

    private void SetColors()
    {
        BackgroundColor = _appointment.IsSelected ? Theme.TitleColor : Theme.CellBackgroundColor;
        _hourLabel.TextColor = _appointment.IsSelected ? Colors.White : Theme.PrimaryText;
    }
}
