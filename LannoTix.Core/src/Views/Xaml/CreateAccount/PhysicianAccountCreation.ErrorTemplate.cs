/*
 * Builds in code a label that displays its bound item as text in the material error color, as part
 * of the partial PhysicianAccountCreation class.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Views.MarkupExtensions;
using Color = Microsoft.Maui.Graphics.Color;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

public partial class PhysicianAccountCreation
{
    private Label LoadErrorTemplate()
    {
        var label_error = new Label();
        // The "." path binds Text to the whole BindingContext, so the label shows each item it is
        // given.
        label_error.SetBinding(Label.TextProperty, new Binding("."));
        IMarkupExtension<Color> errorColor = new MaterialExtension { Color = MaterialColorEnum.ColorError };
        // The color is resolved once, when the label is created, rather than through a binding.
        label_error.SetValue(Label.TextColorProperty, errorColor.ProvideValue(null));
        return label_error;
    }
}
