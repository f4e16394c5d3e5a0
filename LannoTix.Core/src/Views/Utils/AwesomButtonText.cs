/*
 * Horizontal, centred pair of an icon button and a text button that share one command, so tapping
 * either one runs it. Both buttons start in the theme link colour on a transparent background. The
 * style overload builds everything through the basic constructor and then restyles only the icon.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Utils;

public class AwesomButtonText : StackLayout
{
    private readonly AwesomeButtonV6 _iconButton;
    private readonly Button _button;

    /// <summary>
    /// Chains to the three-argument constructor first, so _iconButton already exists when its style
    /// is set here.
    /// </summary>
    public AwesomButtonText(string title, AwesomeCharV6 awesomeChar, AwesomeStyleV6 style, ICommand command) : this(title, awesomeChar, command)
    {
        _iconButton.AwesomeStyle = style;
    }

    public AwesomButtonText(string title, AwesomeCharV6 awesomeChar, ICommand command)
    {
        _iconButton = new AwesomeButtonV6
        {
            Icon = awesomeChar,
            Command = command,
            FontSize = 16,
            TextColor = Theme.LinkColor,
            FontAttributes = FontAttributes.Bold,
            BackgroundColor = Colors.Transparent
        };

        // Only Android gives the icon button a fixed 40-unit width; on other platforms it keeps
        // its natural size.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            _iconButton.WidthRequest = 40;
        }

        _button = new Button
        {
            Text = title,
            FontSize = 20,
            TextColor = Theme.LinkColor,
            BackgroundColor = Colors.Transparent,
            Padding = 0,
            Command = command,
            HorizontalOptions = LayoutOptions.Start
        };

        Orientation = StackOrientation.Horizontal;

        Add(_iconButton);
        Add(_button);
        HorizontalOptions = LayoutOptions.Center;
    }

    /// <summary>
    /// Recolours the icon and the title together so they stay matched.
    /// </summary>
    public void SetTextColor(Color color)
    {
        _iconButton.TextColor = color;
        _button.TextColor = color;
    }

    /// <summary>
    /// Applies one colour to the stack and to both buttons, replacing their initial transparent
    /// backgrounds.
    /// </summary>
    public void SetBackgroundColor(Color color)
    {
        BackgroundColor = color;
        _iconButton.BackgroundColor = color;
        _button.BackgroundColor = color;
    }
}
