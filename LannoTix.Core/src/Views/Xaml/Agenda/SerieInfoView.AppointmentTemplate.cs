/*
 * Builds the item template for a list of appointments: each item is a blue rounded frame holding a
 * two-column grid, with a formatted label on the left and a remove button on the right. The
 * label's spans bind to the item's StartDateTime and PhysicianName, and the button's click goes to
 * RemoveAppointmentButton_OnClicked.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.PrescriptionViews;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class SerieInfoView : PopupPage
{
    private DataTemplate CreateAppointmentTemplate()
    {
        // The factory runs once per item, so each item gets its own controls and its own click
        // subscription.
        return new DataTemplate(() =>
        {
            // Border and background resolve to the same material color, so the border does not
            // stand out from the fill.
            IMarkupExtension<Color> borderMaterial = new MaterialExtension { Color = MaterialColorEnum.Blue500 };
            IMarkupExtension<Color> backgroundMaterial = new MaterialExtension { Color = MaterialColorEnum.Blue500 };

            var frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 5f,
                Margin = new Thickness(4),
                BorderColor = borderMaterial.ProvideValue(null),
                BackgroundColor = backgroundMaterial.ProvideValue(null),
                Padding = new Thickness(5),
            };

            // Column 0 sizes to the label. Column 1 takes the remaining width, so the button sits
            // at the far right.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                },
            };

            var label = new Label
            {
                TextColor = Colors.White,
                Margin = new Thickness(8, 0),
            };

            var formattedText = new FormattedString();

            var dateSpan = new Span();
            // Renders weekday, day number and month name in the current culture.
            dateSpan.SetBinding(Span.TextProperty, new Binding("StartDateTime", stringFormat: "{0:dddd d MMMM}"));
            formattedText.Spans.Add(dateSpan);

            // The literal line break puts the time and physician on a second line under the date.
            formattedText.Spans.Add(new Span { Text = "\n" });

            var timeSpan = new Span();
            // Gives 24-hour time with no leading zero on the hour, e.g. 9:05 or 14:30.
            timeSpan.SetBinding(Span.TextProperty, new Binding("StartDateTime", stringFormat: "{0:H:mm}"));
            formattedText.Spans.Add(timeSpan);

            var physicianSpan = new Span { FontAttributes = FontAttributes.Italic };
            physicianSpan.SetBinding(Span.TextProperty, new Binding("PhysicianName", stringFormat: " avec {0}"));
            formattedText.Spans.Add(physicianSpan);

            label.FormattedText = formattedText;
            grid.Children.Add(label);

            var removeButton = new AwesomeButtonV6
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(8, 4),
                AwesomeStyle = AwesomeStyleV6.Light,
                Icon = AwesomeCharV6.CalendarXmark,
                TextColor = Colors.White,
            };
            Grid.SetColumn(removeButton, 1);
            // The button inherits the item's BindingContext, so the sender tells the handler which
            // appointment was clicked.
            removeButton.Clicked += RemoveAppointmentButton_OnClicked;
            grid.Children.Add(removeButton);

            frame.Content = grid;
            return frame;
        });
    }
}
