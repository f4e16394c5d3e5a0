/*
 * Code-behind for a compiled XAML control template; its markup loads when an instance is
 * constructed.
 */
namespace LannoTix.Core.Views.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TemplateBaseModal : ControlTemplate
    {
        public TemplateBaseModal()
        {
            // Builds the template's content from the compiled XAML markup.
            InitializeComponent();
        }
        
        private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
        {
        }
    }
