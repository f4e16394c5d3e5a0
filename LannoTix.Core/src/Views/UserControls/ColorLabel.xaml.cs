/*
 * Shows text in an inner ContentLabel next to a ColorBox swatch, exposing text, text colour, font
 * attributes and swatch colour as bindable properties. Each property change is routed by the
 * OnPropertyChanged override to the matching child. The setters skip unchanged values before
 * calling SetValue.
 */
namespace LannoTix.Core.Views.UserControls;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ColorLabel : Grid
{
    /// <summary>
    /// None of these registrations gives a default. Text, Color and TextColor start as null,
    /// FontAttributes starts as None, and nothing is pushed to the children until a value changes.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ColorLabel),
            defaultBindingMode: BindingMode.OneWay);

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(ColorLabel),
            defaultBindingMode: BindingMode.OneWay);
    
    public static readonly BindableProperty FontAttributesProperty =
        BindableProperty.Create(nameof(FontAttributes), typeof(FontAttributes), typeof(ColorLabel),
            defaultBindingMode: BindingMode.OneWay);
    
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ColorLabel),
            defaultBindingMode: BindingMode.OneWay);
    

    public ColorLabel()
    {
        InitializeComponent();
    }

    public string Text
    {
        get => (string) GetValue(TextProperty);

        set
        {
            if (Text == value)
                return;
            
            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    public Color Color
    {
        get => (Color) GetValue(ColorProperty);

        set
        {
            // The static Equals copes with a null current or new colour, which is the starting
            // state here.
            if (Equals(Color, value))
                return;
            
            SetValue(ColorProperty, value);
            OnPropertyChanged();
        }
    }

    public FontAttributes FontAttributes
    {
        get => (FontAttributes) GetValue(FontAttributesProperty);

        set
        {
            if (FontAttributes == value)
                return;
            
            SetValue(FontAttributesProperty, value);
            OnPropertyChanged();
        }
    }

    public Color TextColor
    {
        get => (Color) GetValue(TextColorProperty);

        set
        {
            if (Equals(TextColor, value))
                return;
            
            SetValue(TextColorProperty, value);
            OnPropertyChanged();
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Values set through bindings bypass the CLR setters, so this switch is what keeps
        // ContentLabel and ColorBox in step with every change. Other property names fall through
        // untouched.
        if (propertyName == nameof(Text))
            ContentLabel.Text = Text;
        else if (propertyName == nameof(TextColor))
            ContentLabel.TextColor = TextColor;
        else if (propertyName == nameof(FontAttributes))
            ContentLabel.FontAttributes = FontAttributes;
        else if (propertyName == nameof(Color))
            SetColor();
    }

    /// <summary>
    /// Copies Color to the swatch as is, including null.
    /// </summary>
    private void SetColor()
    {
        ColorBox.Color = Color;
    }
}
