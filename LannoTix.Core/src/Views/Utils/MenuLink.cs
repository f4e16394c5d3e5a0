/*
 * Menu row laid out as a grid with an Auto column and a Star column. The text button sits in the
 * second column, with white text on a transparent background and a font size chosen per platform.
 * The button runs the given command. Only the parameterless constructor also forwards the button's
 * Clicked to the link's own Clicked event. The Text and Icon setters skip values that are
 * unchanged by ordinal comparison, raise change notification, then push the value into the button
 * or the icon label.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Extensions;

namespace LannoTix.Core.Views.Utils;

public class MenuLink : Grid
{
    private readonly AwesomeLabelV6 _iconButton;
    private readonly Button _button;
    private string _text;
    private string _icon;

    /// <summary>
    /// Chains with empty text, the Bars icon and no command, so clicks reach handlers only through
    /// the forwarded Clicked event.
    /// </summary>
    public MenuLink()
        : this(string.Empty, AwesomeCharV6.Bars, null)
    {
        // On associe le Clicked du bouton avec l'event Clicked du Link pour forward le click en cliquant sur le bouton
        _button.Clicked += MenuButtonOnClicked;
    }

    public MenuLink(string text, AwesomeCharV6 icon, ICommand command)
    {
        _iconButton = new AwesomeLabelV6
        {
            Icon = icon,
            TextColor = Colors.White,
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            BackgroundColor = Colors.Transparent
        };

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            _iconButton.WidthRequest = 40;
        }

        _button = new Button
        {
            Text = text,
            TextColor = Colors.White,
            FontSize = PlatformExtensions.OnPlatform(24, 20, 20),
            BackgroundColor = Colors.Transparent,
            BorderWidth = 0,
            Command = command,
            HorizontalOptions = LayoutOptions.Start
        };

        ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        this.Add(_button, 1, 0);
    }

    public event EventHandler Clicked;

    public string Text
    {
        get => _text;
        set
        {
            if (string.Equals(_text, value, StringComparison.Ordinal))
            {
                return;
            }

            _text = value;
            OnPropertyChanged();
            _button.Text = value;
        }
    }

    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal))
            {
                return;
            }

            _icon = value;
            OnPropertyChanged();
            // Writes the assigned string straight into the icon label's Text.
            _iconButton.Text = value.ToString();
        }
    }

    private void MenuButtonOnClicked(object sender, EventArgs eventArgs)
    {
        // Re-raises the event with the inner button as sender, not the MenuLink.
        Clicked?.Invoke(sender, eventArgs);
    }
}
