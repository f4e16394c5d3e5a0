/*
 * Builds the visual for one item of a data template: a Label whose text is the item itself and
 * whose text color comes from MaterialExtension set to the OnSurface material color. The extension
 * is called by hand with a service provider describing the label, its parents and the root, as a
 * XAML markup extension would be.
 */
namespace LannoTix.Core.Views.Xaml.CreateAccount {
    
    
    /// <summary>
    /// PhysicianAccountCreation
    /// </summary>
    public partial class PhysicianAccountCreation : global::Microsoft.Maui.Controls.ContentPage {

        private sealed partial class OnSurfaceItemTemplate {
            internal object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
                // The "." path binds Text to the whole item the label is templated for, not to one
                // of its properties.
                label.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("."));

                // The label goes first and the parentValues follow it, so with two parents the
                // array holds three objects.
                object[] targetAndParents = new object[parentValues.Length + 1];
                targetAndParents[0] = label;
                global::System.Array.Copy(parentValues, 0, targetAndParents, 1, parentValues.Length);

                global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider serviceProvider = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
                // Names TextColorProperty as the target so the extension knows which property it
                // is resolving for.
                serviceProvider.Add(typeof(global::Microsoft.Maui.Controls.Xaml.IProvideValueTarget), new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(targetAndParents, global::Microsoft.Maui.Controls.Label.TextColorProperty, null, root));

                global::LannoTix.Core.Views.MarkupExtensions.MaterialExtension material = new global::LannoTix.Core.Views.MarkupExtensions.MaterialExtension();
                material.Color = global::Mobile.Core.Views.Materials.MaterialColorEnum.OnSurface;
                label.TextColor = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Graphics.Color>)material).ProvideValue(serviceProvider);

                return label;
            }
        }
    }
}
