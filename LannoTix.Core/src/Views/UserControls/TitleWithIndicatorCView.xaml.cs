/*
 * Content view with a bindable Title and a SetView method that swaps the single view inside the
 * Layout element. Outside Windows, the constructor enlarges the title label.
 */
using LannoTix.Core.Views.Utils;

namespace LannoTix.Core.Views.UserControls;

public partial class TitleWithIndicatorCView : ContentView
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(TitleWithIndicatorCView));

    public TitleWithIndicatorCView()
    {
        InitializeComponent();

        // On platforms other than WinUI and Windows, the title gets a font size of 24 and a width
        // of 300.
        if (Device.RuntimePlatform is not "WinUI" and not "Windows")
        {
            TitleLabel.FontSize = 24;
            TitleLabel.WidthRequest = 300;
        }
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            if (string.Equals(Title, value, StringComparison.Ordinal))
                return;
            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }

    public void SetView(View view)
    {
        // Clearing first keeps exactly one child in Layout after each call.
        Layout.Children.Clear();
        Layout.Add(view);
    }
}
