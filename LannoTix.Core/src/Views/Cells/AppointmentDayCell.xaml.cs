/*
 * Content view built from its XAML; the list constructor sets a vertical margin of 5 and hides the
 * arrow label.
 */
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Cells;

public partial class AppointmentDayCell : ContentView
{

	public AppointmentDayCell()
	{
		InitializeComponent();
	}

    public AppointmentDayCell(bool isInList) : this()
    {
        GridCell.Margin = new Thickness(0, 5);
        ArrowLabel.IsVisible = false;
    }
}
