using System;
using LannoTix.Core.Models.Agenda;

namespace LannoTix.Core.Views.Xaml.Agenda;

/// <summary>
/// One time slot of the agenda grid: it places itself at the row and column of its slot and raises
/// Tapped with that slot when touched, so the page can open the slot's date and hour.
/// </summary>
public class CalendarRow : ContentView
{
    public event EventHandler<AgendaSlotInfo> Tapped;

    public CalendarRow(AgendaSlotInfo slotInfo)
    {
        SlotInfo = slotInfo;
        BackgroundColor = Colors.Transparent;
        Grid.SetRow(this, slotInfo.Row);
        Grid.SetColumn(this, slotInfo.Column);

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += (s, e) => Tapped?.Invoke(this, SlotInfo);
        GestureRecognizers.Add(tapGesture);
    }

    public AgendaSlotInfo SlotInfo { get; }
}
