/*
 * Presents one menu entry whose label text, "new" badge and icon live in child controls declared
 * in the XAML part of this class. Text and IsNew are bindable properties. Their changes reach the
 * children through the OnPropertyChanged override, while the icon setter writes to its label
 * directly. Taps on the entry are re-raised as the view's own Tapped event.
 */
#pragma warning disable CA1416

namespace LannoTix.Core.Views.UserControls;

using Mobile.Core.Views.AwesomeV6;
using MarkupExtensions;

public partial class MenuItemView : Grid
{
    #region Variables

    #region Private variables

    /// <summary>
    /// Icon is a plain field rather than a bindable property, so it can only be set from code, not
    /// through a data binding.
    /// </summary>
    private AwesomeCharV6 _icon;

    #endregion

    #endregion

    #region BindableObjects

    #region Public bindable objects

    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItemView), default(string), BindingMode.TwoWay);
    public static readonly BindableProperty IsNewProperty = BindableProperty.Create(nameof(IsNew), typeof(bool), typeof(MenuItemView), false, BindingMode.TwoWay);

    #endregion

    #endregion

    #region Constructors

    public MenuItemView()
    {
        InitializeComponent();
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// SetValue raises a change under the property's name, so this switch also updates the children
    /// when a binding sets Text or IsNew without going through the CLR setters.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        switch (propertyName)
        {
            case nameof(Text):
                MenuText.Text = Text;
                break;
            case nameof(IsNew):
                SetIsNew();
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    #endregion

    #region Public properties

    public AwesomeCharV6 Icon
    {
        get => _icon;
        set
        {
            if (_icon == value)
                return;

            IconLabel.Icon = value;
            _icon = value;
            OnPropertyChanged();
        }
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            // Ordinal comparison skips writes when the text is unchanged, and two nulls count as
            // equal.
            if (string.Equals(Text, value, StringComparison.Ordinal))
                return;

            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsNew
    {
        get => (bool)GetValue(IsNewProperty);
        set
        {
            if (IsNew == value)
                return;

            SetValue(IsNewProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion

    #region Private methods

    private void SetIsNew()
    {
        // A false value hides the badge frame and leaves the label's previous text in place.
        if (!IsNew)
        {
            NotificationFrame.IsVisible = false;
            return;
        }

        NotificationLabel.Text = "Nouveau!";
        NotificationFrame.IsVisible = true;
    }

    #endregion
    private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        // The gesture recognizer's sender is passed on, not this view.
        Tapped?.Invoke(sender, e);
    }

    public event EventHandler Tapped;
}
