/*
 * Builds a DataTemplate whose labels display each bound item and take their text colour from a
 * MaterialExtension resolved in code rather than in XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Views.Xaml.CreateAccount
{
    public partial class PhysicianAccountCreation : Microsoft.Maui.Controls.ContentPage
    {
        private static DataTemplate CreateItemLabelTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                // The "." path binds Text to the item itself, so each label shows its whole bound
                // item.
                label.SetBinding(Label.TextProperty, new Binding("."));

                var material = new MaterialExtension
                {
                    Color = MaterialColorEnum.RemoveColor,
                };
                // This runs inside the factory, so the colour is resolved again for every label
                // the template creates.
                label.SetValue(Label.TextColorProperty, material.ProvideValue(new XamlServiceProvider()));

                return label;
            });
        }
    }
}
