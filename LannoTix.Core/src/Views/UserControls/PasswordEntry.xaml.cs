/*
 * A bordered password field with a two-way bindable Password value and a button that switches the
 * inner entry between masked and plain text, swapping the eye icon to match.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

/// <inheritdoc />
public partial class PasswordEntry : Border
{
    /// <summary>
    /// Bindable property for the password text
    /// </summary>
    public static readonly BindableProperty PasswordProperty =
        BindableProperty.Create(nameof(Password), typeof(string), typeof(PasswordEntry), null, BindingMode.TwoWay);

    /// <summary>
    /// Starts false to match a masked entry, and is flipped after each click so the icon and
    /// masking stay in step.
    /// </summary>
    private bool _isPasswordVisible;

    /// <inheritdoc />
    public PasswordEntry() {
        InitializeComponent();

        // Only on iOS does the inner entry get a fixed height and a small left margin.
        if (DeviceInfo.Platform != DevicePlatform.iOS) return;
        PasswordElement.HeightRequest = 30;
        PasswordElement.Margin = new Thickness(5, 0, 0, 0);
    }

    /// <summary>
    /// The Password text
    /// </summary>
    public string Password {
        get => (string)GetValue(PasswordProperty);
        set {
            // An equal value under ordinal comparison sets nothing and raises no change notice.
            if (string.Equals(Password, value, StringComparison.Ordinal)) {
                return;
            }

            SetValue(PasswordProperty, value);
            OnPropertyChanged();
        }
    }

    private void Button_OnClicked(object sender, EventArgs e) {
        if (_isPasswordVisible) {
            ToggleButton.Icon = AwesomeCharV6.Eye;
            PasswordElement.IsPassword = true;
        }
        else {
            ToggleButton.Icon = AwesomeCharV6.EyeSlash;
            PasswordElement.IsPassword = false;
        }

        _isPasswordVisible = !_isPasswordVisible;
    }
}
