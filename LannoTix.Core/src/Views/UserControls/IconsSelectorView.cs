/*
 * Shows one outlined icon button for each entry of IconsHelper.SlotIcons in a wrapping row, and
 * lets the user toggle each one on or off. A tap on button i adds or removes the value 1 << i in
 * the two-way bound Icons array. Setting Icons reaches OnPropertyChanged, which recolors every
 * button from the new array. FontSize and Spacing changes are pushed to all buttons through the
 * same override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Helpers;
using Mobile.Core.Views.Materials;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.UserControls
{
    public class IconsSelectorView : FlexLayout
    {
        #region Private fields
        /// <summary>
        /// Kept in the same order as IconsHelper.SlotIcons, so _buttons[i] is the button whose
        /// selection value is 1 &lt;&lt; i; SetButtonsColor relies on this pairing.
        /// </summary>
        readonly List<AwesomeButtonV6> _buttons;
        readonly Microsoft.Maui.Graphics.Color _unselectedColor;
        readonly Microsoft.Maui.Graphics.Color _selectedColor;
        #endregion

        #region Properties

        #region Bindables

        #region Icons

        /// <summary>
        /// Holds the selected slots as separate flag values, not one combined mask: selecting slots
        /// 0 and then 3 gives { 1, 8 }. It is two-way so that a tap writes the selection back to
        /// the bound source.
        /// </summary>
        public static readonly BindableProperty IconsProperty =
        BindableProperty.Create(nameof(Icons), typeof(int[]), typeof(IconsSelectorView), defaultBindingMode: BindingMode.TwoWay);

        public int[] Icons
        {
            get { return (int[])GetValue(IconsProperty); }
            set
            {
                // Equals compares array references here, so a new array with the same contents
                // still counts as a change; the tap handler always builds a new array.
                if (Equals(Icons, value))
                    return;

                SetValue(IconsProperty, value);
                OnPropertyChanged();
            }
        }

        #endregion

        #region FontSize

        /// <summary>
        /// The default of 28 matches the size the constructor gives each button, because the change
        /// handler only runs when the value actually changes.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(IconsSelectorView), 28d, BindingMode.OneWay);

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set
            {
                if (FontSize == value)
                    return;

                SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }
        #endregion

        #region Spacing

        /// <summary>
        /// Applied as a uniform margin on every side of each button, so two neighbouring buttons
        /// end up twice this value apart.
        /// </summary>
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(IconsSelectorView), 8d, BindingMode.OneWay);

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set
            {
                if (Spacing == value)
                    return;

                SetValue(SpacingProperty, value);
                OnPropertyChanged();
            }
        }
        #endregion
        #endregion

        #endregion

        #region Constructor
        public IconsSelectorView()
        {
            Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap;
            JustifyContent = Microsoft.Maui.Layouts.FlexJustify.Start;

            int icoCount = IconsHelper.SlotIcons.Length;
            _buttons = new List<AwesomeButtonV6>(icoCount);

            _unselectedColor = MaterialHelper.EnumToColor(MaterialColorEnum.Grey_300);
            _selectedColor = MaterialHelper.EnumToColor(MaterialColorEnum.Cyan);

            for (int i = 0; i < icoCount; i++)
            {
                // Copies the loop variable because a for-loop variable is shared across
                // iterations; without this copy, every handler would see the final count instead
                // of its own index.
                var index = i;
                var icon = IconsHelper.SlotIcons[i];

                var abtn = new AwesomeButtonV6
                {
                    Icon = icon,
                    FontSize = 28d,
                    Margin = new Microsoft.Maui.Thickness(8d),
                    AwesomeStyle = Mobile.Core.Views.AwesomeV6.AwesomeStyleV6.Outline,
                    TextColor = _unselectedColor
                };

                abtn.Clicked += async (s, a) =>
                {
                    // The toggle only happens after the tap animation finishes, so the color
                    // change follows the animation.
                    await AnimationHelper.TapButtonAnimation(s);

                    // For example, index 3 gives 8. Values are distinct only for indexes 0 to 31,
                    // because the shift count wraps at 32.
                    int iconValue = 1 << index;

                    // Tapping a selected slot removes every copy of its value, and tapping when
                    // there is no array yet starts one. Otherwise the value is appended to a list
                    // copy, so that Icons receives a new array reference.
                    if (Icons?.Contains(iconValue) == true)
                        Icons = Icons.Where(x => x != iconValue).ToArray();
                    else if (Icons == null)
                        Icons = new int[] { iconValue };
                    else
                    {
                        var icons = Icons.ToList();
                        icons.Add(iconValue);

                        Icons = icons.ToArray();
                    }
                };

                _buttons.Add(abtn);
                Add(abtn);
            }
        }
        #endregion

        #region Public methods
        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(Icons):
                    // An empty array is treated like null and resets all buttons to the unselected
                    // color.
                    if (Icons == null || !Icons.Any())
                        ResetButtonsColor();
                    else
                        SetButtonsColor();

                    break;
                case nameof(FontSize):
                    _buttons.ForEach(x => x.FontSize = FontSize);

                    break;
                case nameof(Spacing):
                    _buttons.ForEach(x => x.Margin = new Microsoft.Maui.Thickness(Spacing));

                    break;
            }

            base.OnPropertyChanged(propertyName);
        }
        #endregion

        #region Private methods
        void ResetButtonsColor()
        {
            _buttons.ForEach(x => x.TextColor = _unselectedColor);
        }

        void SetButtonsColor()
        {
            // Loops over the slot count; _buttons has one entry per slot from the constructor, so
            // the indexes line up.
            for (int i = 0; i < IconsHelper.SlotIcons.Length; i++)
                _buttons[i].TextColor = Icons.Contains(1 << i) ? _selectedColor : _unselectedColor;
        }
        #endregion
    }
}
