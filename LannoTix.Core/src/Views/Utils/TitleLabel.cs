/*
 * Title label that uses the title style and theme title colour, with font size 24 except on
 * Windows targets. Title is a bindable property, two-way by default, whose change callback copies
 * each new value into Text, so binding Title drives the displayed text.
 */
using Microsoft.Maui.Controls;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Utils;

public class TitleLabel : Label
{
    private static void OnTitleChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        ((Label)bindable).Text = (string)newvalue;
    }

    public TitleLabel()
    {
        Style = Device.Styles.TitleStyle;
        TextColor = Theme.TitleColor;

        // WinUI and "Windows" keep the font size from the style.
        switch (Device.RuntimePlatform)
        {
            case Device.WinUI:
            case "Windows":
                break;
            default:
                FontSize = 24;
                break;
        }
    }

    /// <summary>
    /// Sets Text directly and leaves Title at its empty default.
    /// </summary>
    public TitleLabel(string title)
        : this()
    {
        Text = title;
    }

    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        propertyName: "Title",
        returnType: typeof(string),
        declaringType: typeof(TitleLabel),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnTitleChanged);

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            // SetValue below also fires OnTitleChanged, which updates Text.
            if (string.Equals(Title, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }
}
