/*
 * Builds a data template that shows each agenda item as one label: a fixed icon, then the item's
 * prescription title and its info text, each in its own span and font size. Title and info come
 * only from bindings on each item's binding context.
 */
using LannoTix.Core.Resources;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using LannoTix.Core.ViewModels.Agenda;
using Path = Microsoft.Maui.Controls.Shapes.Path;
using Grid = Microsoft.Maui.Controls.Grid;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using ContentPage = LannoTix.Core.Views.PagesBase.ContentPageBase;
using RowDefinition = Microsoft.Maui.Controls.RowDefinition;
using Setter = Microsoft.Maui.Controls.Setter;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.ViewModels.AssetMotiveViewModels;
using Mobile.Core.Views.AwesomeV6;
using Color = Microsoft.Maui.Graphics.Color;

namespace LannoTix.Core.Views.Xaml.Agenda
{
    [XamlFilePath("Views\\Xaml\\Agenda\\AgendaViewV2.xaml")]
    public partial class AgendaViewV2 : ContentPage
    {
        private const AwesomeCharV6 PrescriptionIcon = (AwesomeCharV6)52;

        private static DataTemplate CreatePrescriptionTemplate()
        {
            // The factory runs once per rendered item, so each label gets its own spans and does
            // not share one formatted string.
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();

                var iconSpan = new AwesomeSpanV6();
                iconSpan.SetValue(AwesomeSpanV6.IconProperty, PrescriptionIcon);
                iconSpan.FontSize = 20d;
                formattedText.Spans.Add(iconSpan);

                var titleSpan = new Span { FontSize = 16d };
                // The leading space keeps the title apart from the icon, so a title of "Refill"
                // shows as " Refill".
                titleSpan.SetBinding(Span.TextProperty, new Binding("Prescription.Title", stringFormat: " {0}"));
                formattedText.Spans.Add(titleSpan);

                var infoSpan = new Span { FontSize = 12d };
                // Two leading spaces set the smaller info text off from the title.
                infoSpan.SetBinding(Span.TextProperty, new Binding("Info", stringFormat: "  {0}"));
                formattedText.Spans.Add(infoSpan);

                // The margin is 12 left and right and 4 top and bottom.
                return new Label
                {
                    Margin = new Thickness(12d, 4d),
                    FormattedText = formattedText
                };
            });
        }
    }
}
