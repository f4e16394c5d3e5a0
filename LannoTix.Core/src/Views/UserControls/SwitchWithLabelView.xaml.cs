/*
 * Pairs a caption with a toggled state on a grid. Text is a plain field pushed into the Label
 * element, while IsToggled is stored in a bindable property that defaults to false.
 */
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Views.UserControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SwitchWithLabelView : Grid
{
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled),
        typeof(bool), typeof(SwitchWithLabelView), false);

    private string _text;
    
    public SwitchWithLabelView()
    {
        InitializeComponent();
    }
    
    public string Text
    {
        get => _text;
        set
        {
            if (string.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            OnPropertyChanged();
            Label.Text = value;
        }
    }

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set
        {
            // Unchanged values return early. No code here forwards the value to a child element,
            // so only bindings observe it.
            if (IsToggled == value)
                return;
            SetValue(IsToggledProperty, value);
            OnPropertyChanged();
        }
    }
}
