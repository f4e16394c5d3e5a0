/*
 * Wraps an inner Entry in a Grid with an optional leading icon and a hide-keyboard button,
 * exposing their settings as bindable properties. Each property setter skips values equal to the
 * current one, stores the new value, then calls OnPropertyChanged, whose override pushes icon,
 * padding, password and prediction settings into the child views. Text edits in the inner Entry
 * reach callers through TextChanged, filtered against the last forwarded text. Focus events show
 * the hide-keyboard button on iOS when ShowHideKeyboardButton is set, and unfocus hides it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class FrameEntry : Grid
{

    /// <summary>
    /// Defaults to TwoWay so a bound view-model value is updated from the control without
    /// specifying a mode in the binding.
    /// </summary>
    public new static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text),
        typeof(string),
        typeof(FrameEntry),
        null,
        BindingMode.TwoWay);

    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
        nameof(Placeholder),
        typeof(string),
        typeof(FrameEntry),
        null,
        BindingMode.OneWay);

    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
        nameof(Keyboard),
        typeof(Keyboard),
        typeof(FrameEntry),
        Keyboard.Default,
        BindingMode.OneWay);

    public static readonly BindableProperty PlaceholderIconProperty = BindableProperty.Create(
        nameof(PlaceholderIcon),
        typeof(AwesomeCharV6),
        typeof(FrameEntry),
        AwesomeCharV6.none,
        BindingMode.OneWay);

    public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
        nameof(IsPassword),
        typeof(bool),
        typeof(FrameEntry),
        false,
        BindingMode.OneWay);

    public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(
        nameof(IsTextPredictionEnabled),
        typeof(bool),
        typeof(FrameEntry),
        false,
        BindingMode.OneWay);

    public static readonly BindableProperty ShowHideKeyboardButtonProperty = BindableProperty.Create(
        nameof(ShowHideKeyboardButton),
        typeof(bool),
        typeof(FrameEntry),
        false,
        BindingMode.OneWay);

    /// <summary>
    /// Raised only for text that differs from the previously forwarded value, with the inner Entry
    /// as sender.
    /// </summary>
    public event EventHandler<TextChangedEventArgs>? TextChanged;

    /// <summary>
    /// Last inner text passed on through TextChanged; starts null, so the first non-null text is
    /// always forwarded.
    /// </summary>
    private string? _oldValue;

    public FrameEntry()
    {
        InitializeComponent();
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        switch (propertyName)
        {
            case nameof(PlaceholderIcon):
                // With no icon the text gets 10 on both sides; with an icon, the icon's 10 left
                // plus the text's 5 left and 10 right keep the same outer margins with a small gap
                // between them.
                if (PlaceholderIcon is AwesomeCharV6.none)
                {
                    FrameIcon.IsVisible = false;
                    //reduce padding if no icon
                    FrameText.Padding = new Thickness(10, 0);
                }
                else
                {
                    FrameIcon.IsVisible = true;
                    FrameIcon.Icon = PlaceholderIcon;
                    FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                    FrameText.Padding = new Thickness(5, 0, 10, 0);
                }

                break;
            case nameof(Keyboard):
                // Numeric and telephone keyboards turn the hide button on, but switching back to
                // another keyboard leaves it on.
                if (Keyboard == Keyboard.Numeric ||
                    Keyboard == Keyboard.Telephone) ShowHideKeyboardButton = true;
                break;
            case nameof(IsPassword):
                InnerEntry.IsPassword = IsPassword;
                break;
            case nameof(IsTextPredictionEnabled):
                InnerEntry.IsTextPredictionEnabled = IsTextPredictionEnabled;
                break;
        }

        // Calling the base keeps the standard PropertyChanged notification for bindings and other
        // listeners.
        base.OnPropertyChanged(propertyName);
    }

    public new bool IsTextPredictionEnabled
    {
        // Falls back to false if the stored value is not a bool.
        get => GetValue(IsTextPredictionEnabledProperty) as bool? ?? false;
        set
        {
            if (this.IsTextPredictionEnabled == value)
            {
                return;
            }

            SetValue(IsTextPredictionEnabledProperty, value);
            OnPropertyChanged(nameof(IsTextPredictionEnabled));
        }
    }

    public bool IsPassword
    {
        get => GetValue(IsPasswordProperty) as bool? ?? false;
        set
        {
            if (this.IsPassword == value)
            {
                return;
            }

            SetValue(IsPasswordProperty, value);
            OnPropertyChanged(nameof(IsPassword));
        }
    }

    public new string Text
    {
        // Interpolation turns a stored null into an empty string, so getters never return null.
        get => $"{GetValue(TextProperty)}";
        set
        {
            // Because of that mapping, setting "" while the stored value is null matches and
            // returns early, leaving null stored; setting null while null is stored compares "" to
            // null, so it stores again.
            if (string.Equals(this.Text, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(TextProperty, value);
            OnPropertyChanged(nameof(Text));
        }
    }

    public string Placeholder
    {
        get => $"{GetValue(PlaceholderProperty)}";
        set
        {
            if (string.Equals(this.Placeholder, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(PlaceholderProperty, value);
            OnPropertyChanged(nameof(Placeholder));
        }
    }

    public new Keyboard Keyboard
    {
        // Can return null if the stored value is not a Keyboard, which the Keyboard case above
        // then treats as neither numeric nor telephone.
        get => GetValue(KeyboardProperty) as Keyboard;
        set
        {
            if (Equals(this.Keyboard, value))
            {
                return;
            }

            SetValue(KeyboardProperty, value);
            OnPropertyChanged(nameof(Keyboard));
        }
    }

    public AwesomeCharV6 PlaceholderIcon
    {
        // A missing or mistyped value reads as none, which hides the icon.
        get => GetValue(PlaceholderIconProperty) as AwesomeCharV6? ?? AwesomeCharV6.none;
        set
        {
            if (this.PlaceholderIcon == value)
            {
                return;
            }

            SetValue(PlaceholderIconProperty, value);
            OnPropertyChanged(nameof(PlaceholderIcon));
        }
    }

    public bool ShowHideKeyboardButton
    {
        get => GetValue(ShowHideKeyboardButtonProperty) as bool? ?? false;
        set
        {
            if (this.ShowHideKeyboardButton == value)
            {
                return;
            }

            SetValue(ShowHideKeyboardButtonProperty, value);
            OnPropertyChanged(nameof(ShowHideKeyboardButton));
        }
    }

    /// <summary>
    /// Gives callers direct access to the inner Entry for settings this control does not wrap.
    /// </summary>
    public Entry Entry => InnerEntry;

    private Behavior? _textBehaviors;

    public Behavior? TextBehaviors
    {
        get => _textBehaviors;
        set
        {
            if (Equals(_textBehaviors, value))
            {
                return;
            }

            // Null is ignored, so a behavior cannot be cleared through this property.
            if (value is null)
            {
                return;
            }

            // Earlier behaviors are not removed, so each distinct assignment adds another one to
            // the inner Entry.
            InnerEntry.Behaviors.Add(value);
            _textBehaviors = value;
            OnPropertyChanged(nameof(TextBehaviors));
        }
    }

    public void FocusText()
    {
        InnerEntry.Focus();
    }

    private void InnerEntry_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // Compares against the last forwarded text rather than e.OldTextValue, so repeated
        // notifications with the same text are dropped.
        if (_oldValue == InnerEntry.Text)
        {
            return;
        }

        _oldValue = InnerEntry.Text;
        TextChanged?.Invoke(sender, e);
    }

    /// <summary>
    /// async void because it is an event handler; the toolkit extension dismisses the soft keyboard
    /// for the inner Entry.
    /// </summary>
    private async void HideKeyboardButton_OnClicked(object? sender, EventArgs e)
    {
        await InnerEntry.HideKeyboardAsync(CancellationToken.None);
    }

    private void InnerEntry_OnFocused(object sender, FocusEventArgs e)
    {
        if (!ShowHideKeyboardButton)
        {
            return;
        }

        // The button is only shown on iOS; on other platforms focusing leaves it hidden.
        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            return;
        }

        HideKeyboardButton.IsVisible = true;
    }

    private void InnerEntry_OnUnfocused(object sender, FocusEventArgs e)
    {
        // Hidden on every unfocus regardless of platform or flag, so it never stays visible after
        // editing ends.
        HideKeyboardButton.IsVisible = false;
    }
}
