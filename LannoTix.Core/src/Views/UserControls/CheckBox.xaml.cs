/*
 * Draws a check box from two glyph elements, a square outline and a check mark, and toggles it on
 * tap. IsToggled is the only bindable value and binds two-way by default, so a tap writes back to
 * the bound source. The check mark is shown or hidden from IsToggled whenever it changes or the
 * binding context is replaced. Font size and the colors are plain properties pushed straight onto
 * the two glyphs.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.UserControls;

public partial class CheckBox
{
    /// <summary>
    /// Backing field for TextColor.
    /// </summary>
    private Color _textColor;
    private Color _checkColor;
    private double _fontSize;

    public static readonly BindableProperty IsToggledProperty =
        BindableProperty.Create(
            propertyName: nameof(IsToggled),
            returnType: typeof(bool),
            declaringType: typeof(CheckBox),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

    public event EventHandler<ToggledEventArgs>? Toggled;

    public CheckBox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Re-syncs the check mark when a new binding context arrives, since the bound IsToggled may
    /// differ from what is currently shown.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        SetCheckIcon();
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == "IsToggled")
            SetCheckIcon();
    }

    private void SetCheckIcon()
    {
        CheckMark.IsVisible = IsToggled;
    }

    public double FontSize
    {
        get => _fontSize;
        set
        {
            if (_fontSize == value)
                return;

            _fontSize = value;
            OnPropertyChanged();

            FaSquare.FontSize = value;
            // The mark is drawn 3 smaller than the square; for example, a FontSize of 18 gives an
            // 18 square and a 15 mark.
            CheckMark.FontSize = value - 3;
        }
    }

    public bool IsToggled
    {
        get => (bool)GetValue(IsToggledProperty);
        set
        {
            if (IsToggled == value)
                return;

            SetValue(IsToggledProperty, value);
            OnPropertyChanged();
        }
    }

    public Color TextColor
    {
        get => _textColor;
        set
        {
            if (Equals(_textColor, value))
                return;
            _textColor = value;
            OnPropertyChanged("CheckColor");
            OnPropertyChanged();

            FaSquare.TextColor = value;
        }
    }

    public Color CheckColor
    {
        get => _checkColor;
        set
        {
            if (Equals(_checkColor, value))
                return;
            _checkColor = value;
            OnPropertyChanged();

            CheckMark.TextColor = value;
        }
    }

    /// <summary>
    /// Flips the state, shows or hides the mark at once, waits for the tap animation to finish, and
    /// only then raises Toggled with the new state, so subscribers hear of the change after the
    /// animation.
    /// </summary>
    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        IsToggled = !IsToggled;
        SetCheckIcon();
        await AnimationHelper.TapButtonAnimation(sender);
        Toggled?.Invoke(sender, new ToggledEventArgs(IsToggled));
    }
}
