/*
 * Extends the calendar with a heading and a list of statistic types, where each row is a tappable
 * grid that shows a check mark on the selected type. Selecting a type clears IsSelected on the old
 * type, sets it on the new one, copies the new type's badge colour and saves its appointment
 * status in UserSettings. The constructor restores the saved choice from those same settings.
 * Tapping a row that is not already selected changes the selection, then awaits Refresh.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.Utils;

public class CalendarWithStatistics : Calendar
{
    /// <summary>
    /// Null until the constructor assigns the saved selection.
    /// </summary>
    private CalendarStatisticType _selectedStatisticType;

    public CalendarWithStatistics(IEnumerable<CalendarStatisticType> statisticTypes)
    {
        // Appends two Auto rows; the heading and the list are then placed in column 0 at rows 3
        // and 4.
        this.AddRow(1, GridUnitType.Auto);
        this.AddRow(1, GridUnitType.Auto);

        // A spacing of 1 over the border-colour background leaves thin divider lines between the
        // rows, which have their own theme background.
        var borderFrame = new StackLayout
        {
            Spacing = 1,
            BackgroundColor = BorderColor,
        };

        var displayLabel = new Label
        {
            Text = "Afficher",
            TextColor = Theme.TitleColor,
            FontSize = 20
        };
        this.Add(displayLabel, 0, 3);

        foreach (var statisticType in statisticTypes)
        {
            var button = BuildStatisticTypeButton(statisticType, ButtonOnClicked);

            borderFrame.Add(button);
        }

        this.Add(borderFrame, 0, 4);

        var appointmentStatus = UserSettings.Current.AgendaNavigationBarStats;
        // First throws InvalidOperationException if statisticTypes is empty or no type matches the
        // saved status.
        SelectedStatisticType = statisticTypes.First(x => x.AppointmentStatus == appointmentStatus);
    }

    /// <summary>
    /// The button has no text and is transparent. Because it is added after the label in the same
    /// cell, it covers column 0 and catches taps over the label. Its BindingContext is what
    /// ButtonOnClicked reads to recover the type.
    /// </summary>
    public static Grid BuildStatisticTypeButton(CalendarStatisticType statisticType, EventHandler buttonAction)
    {
        var button = new Button
        {
            BindingContext = statisticType,
            TextColor = Theme.TitleColor,
            BackgroundColor = Colors.Transparent
        };

        button.Clicked += buttonAction;

        var label = new Label
        {
            Text = statisticType.Label,
            BindingContext = statisticType,
            TextColor = Theme.TitleColor,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(4, 0, 0, 0)
        };

        var awesomeLabel = new AwesomeLabelV6()
        {
            Icon = AwesomeCharV6.Check,
            BindingContext = statisticType,
            Margin = new Thickness(0, 4, 8, 0),
            FontSize = 20,
            TextColor = Theme.TitleColor,
            VerticalOptions = LayoutOptions.Center
        };
        // The check icon follows IsSelected, so the flag changes made in the SelectedStatisticType
        // setter show or hide it.
        awesomeLabel.SetBinding(IsVisibleProperty, nameof(CalendarStatisticType.IsSelected));

        var grid = new Grid
        {
            BackgroundColor = Theme.BackgroundColor,
            Padding = new Thickness(5, 5),
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(1, GridUnitType.Auto))
            }
        };
        grid.Add(label);
        grid.Add(button);
        // Column 1 is Auto, so it is sized to the check icon and sits outside the button's area.
        grid.Add(awesomeLabel, 1, 0);

        return grid;
    }

    private async void ButtonOnClicked(object sender, EventArgs eventArgs)
    {
        // Relies on BuildStatisticTypeButton having set the statistic type as the button's
        // BindingContext.
        var statisticType = (CalendarStatisticType)((Button)sender).BindingContext;
        // Tapping the type that is already selected returns without calling Refresh.
        if (SelectedStatisticType == statisticType)
        {
            return;
        }

        SelectedStatisticType = statisticType;
        await Refresh();
    }

    public CalendarStatisticType SelectedStatisticType
    {
        get => _selectedStatisticType;
        private set
        {
            // An equal value returns early, so there is no second save or change notification.
            if (Equals(_selectedStatisticType, value))
            {
                return;
            }

            if (_selectedStatisticType != null) _selectedStatisticType.IsSelected = false;

            if (value != null)
            {
                value.IsSelected = true;
                BadgeColor = value.BadgeColor;
                var userSettings = UserSettings.Current;
                userSettings.AgendaNavigationBarStats = value.AppointmentStatus;
                // Settings are written on every change, including the initial assignment made by
                // the constructor.
                userSettings.Save();
            }

            _selectedStatisticType = value;
            OnPropertyChanged();
        }
    }
}
