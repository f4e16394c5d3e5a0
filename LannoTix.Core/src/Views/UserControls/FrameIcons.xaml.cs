/*
 * Shows one toggle button per slot icon and keeps the selection in Icons as an array of bit-flag
 * values, one per selected slot. Tapping a button adds or removes its flag and assigns a new
 * array. The property-change override reacts to each Icons change by recoloring the buttons, and
 * pushes Spacing and FontSize changes onto every button. The button list and the slot icons share
 * the same index order.
 */
using LannoTix.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using Microsoft.Maui.Layouts;

namespace LannoTix.Core.Views.UserControls;

public partial class FrameIcons
{
    #region Binding variables

    /// <summary>
    /// TwoWay mode lets a selection changed by tapping flow back to a bound source.
    /// </summary>
    public static readonly BindableProperty IconsProperty = BindableProperty.Create(
        nameof(Icons), typeof(int[]), typeof(FrameIcons), default(int[]),
        BindingMode.TwoWay);

    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
        nameof(FontSize), typeof(double), typeof(FrameIcons), 18.0,
        BindingMode.OneWay);

    public static readonly BindableProperty SpacingProperty = BindableProperty.Create(
        nameof(Spacing), typeof(double), typeof(FrameIcons), 5.0,
        BindingMode.OneWay);

    #endregion Binding variables

    #region Bindable Properties

    public int[]? Icons
    {
        get => (int[]?)GetValue(IconsProperty);
        set
        {
            // Arrays compare by reference here, so only a new array instance counts as a change;
            // the click handler builds a fresh array each time for this reason.
            if (Equals(Icons, value)) return;
            SetValue(IconsProperty, value);
            OnPropertyChanged();
        }
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set
        {
            if (FontSize == value) return;
            SetValue(FontSizeProperty, value);
            OnPropertyChanged();
        }
    }

    public double Spacing
    {
        get => (double)GetValue(SpacingProperty);
        set
        {
            if (Spacing == value) return;
            SetValue(SpacingProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion Bindable Properties

    private readonly List<AwesomeButtonV6> _buttons;
    private readonly Color _unselectedColor;
    private readonly Color _selectedColor;

    public FrameIcons()
    {
        InitializeComponent();

        FlexLayoutPanel.Wrap = FlexWrap.Wrap;
        FlexLayoutPanel.JustifyContent = FlexJustify.Start;

        var iconCount = IconsHelper.SlotIcons.Length;
        _buttons = new List<AwesomeButtonV6>(iconCount);

        _unselectedColor = MaterialHelper.EnumToColor(MaterialColorEnum.Gray50);
        _selectedColor = MaterialHelper.EnumToColor(MaterialColorEnum.Blue);

        for (var i = 0; i < iconCount; i++)
        {
            // Copies the loop counter because a for loop's variable is shared across iterations; a
            // lambda capturing i directly would see iconCount for every button.
            var iconIndex = i;
            var icon = IconsHelper.SlotIcons[i];
            // Size 18 and margin 5 repeat the FontSize and Spacing defaults, which raise no change
            // at startup, so the buttons begin in step with those properties.
            var button = new AwesomeButtonV6
            {
                Icon = icon,
                FontSize = 18,
                Margin = new Thickness(5),
                WidthRequest = 22,
                AwesomeStyle = AwesomeStyleV6.Regular,
                TextColor = _unselectedColor,
            };

            button.Clicked += async (s, _) =>
            {
                await AnimationHelper.TapButtonAnimation(s);

                // A slot index maps to a bit flag: slot 0 is 1 and slot 3 is 8.
                var iconValue = 1 << iconIndex;

                // With Icons [1, 4], tapping slot 2 (value 4) gives [1], and tapping slot 0 then
                // gives [1]'s replacement [1] minus 1, an empty array rather than null.
                if (Icons?.Contains(iconValue) == true)
                    Icons = Icons.Where(x => x != iconValue).ToArray();
                else
                {
                    if (Icons == null)
                    {
                        Icons = [iconValue];
                    }
                    else
                    {
                        var list = Icons.ToList();
                        list.Add(iconValue);
                        Icons = list.ToArray();
                    }
                }
            };

            _buttons.Add(button);
            FlexLayoutPanel.Add(button);
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // Runs for changes made through SetValue as well, including bindings, so recoloring and
        // resizing follow any update of these properties.
        switch (propertyName)
        {
            case nameof(Icons):
                if (Icons == null || !Icons.Any())
                    ResetButtonsColor();
                else
                    SetButtonsColor();
                break;

            case nameof(Spacing):
                _buttons.ForEach(x => x.Margin = new Thickness(Spacing));
                break;

            case nameof(FontSize):
                _buttons.ForEach(x => x.FontSize = FontSize);
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    private void ResetButtonsColor()
    {
        _buttons.ForEach(x => x.TextColor = _unselectedColor);
    }
    
    private void SetButtonsColor()
    {
        // Button i belongs to slot i because both were filled in the same order from SlotIcons;
        // Icons is non-null here because the caller checked it first.
        for (var i = 0; i < IconsHelper.SlotIcons.Length; i++)
        {
            var iconValue = 1 << i;
            _buttons[i].TextColor = Icons!.Contains(iconValue) ? _selectedColor : _unselectedColor;
        }
    }
}
