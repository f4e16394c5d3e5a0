/*
 * Builds a MAUI item template for ReadVitaleView that shows each list entry as a label colored
 * with the body material color.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Views.Xaml.Billing
{
    public partial class ReadVitaleView : ContentView, IContentPage
    {
        // Item template for lists of plain text values: one indented label per entry.
        internal static DataTemplate CreateTextItemTemplate()
        {
            // The factory runs once for each item shown, so every entry gets its own label.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Margin = new Thickness(8d, 4d, 4d, 4d)
                };
                // The "." path binds to the item itself, so the label shows the item's text form.
                label.SetBinding(Label.TextProperty, new Binding("."));

                var material = new MaterialExtension
                {
                    Color = MaterialColorEnum.Body
                };
                // The color is assigned once when the label is built, not bound.
                label.TextColor = material.ProvideValue(null);

                return label;
            });
        }
    }
}
