/*
 * Provides a tappable row with a toggle box, an icon, main text and optional sub-text, plus an
 * optional color swatch. Public bindable properties hold the state, and the OnPropertyChanged
 * override copies each changed value onto the child controls declared in the XAML half of the
 * class. Taps on the row and toggles of the inner CheckBox both flip IsToggled and raise Toggled.
 * When IsRadio is set, neither path can switch an already-on item off. UncheckRadios switches the
 * rest of a group off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using Color = Microsoft.Maui.Graphics.Color;
using LannoTix.Core.Helpers;
using LannoTix.Core;

namespace LannoTix.Core.Views.UserControls
{
    public partial class CheckBoxLabel
    {
        /// <summary>
        /// Two-way by default, so a bound view model sees taps on the row as well as values it
        /// pushes in.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
            propertyName: "IsToggled",
            returnType: typeof(bool),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SubTextProperty = BindableProperty.Create(
            propertyName: "SubText",
            returnType: typeof(string),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Color of the optional swatch; null means no swatch is shown (see SetColor).
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            propertyName: "Color",
            returnType: typeof(Color),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Applied only to the inner CheckBox's TextColor; TextColor styles the label and icon.
        /// </summary>
        public static readonly BindableProperty CheckBoxColorProperty = BindableProperty.Create(
            propertyName: "CheckBoxColor",
            returnType: typeof(Color),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            propertyName: "TextColor",
            returnType: typeof(Color),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            propertyName: "FontSize",
            returnType: typeof(double),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create(
            propertyName: "FontAttributes",
            returnType: typeof(FontAttributes),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Together with Icon, this picks the glyph font; a change to either rebuilds the icon
        /// through SetFont.
        /// </summary>
        public static readonly BindableProperty AwesomeStyleProperty = BindableProperty.Create(
            propertyName: "AwesomeStyle",
            returnType: typeof(AwesomeStyleV6),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: AwesomeStyleV6.Regular,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            propertyName: "Icon",
            returnType: typeof(AwesomeCharV6),
            declaringType: typeof(CheckBoxLabel),
            defaultValue: AwesomeCharV6.Check_Square,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Created lazily by SetColor and set back to null when the swatch is removed, so null
        /// means not currently in the layout.
        /// </summary>
        private BoxView _colorBox;
        /// <summary>
        /// Plain field rather than a bindable property; only the setter pushes it to ContentLabel.
        /// </summary>
        private LineBreakMode _lineBreakMode = LineBreakMode.WordWrap;
        private object _key;
        private bool _isRadio;

        public CheckBoxLabel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindableObject.SetValue reports changes through this method, so values set by bindings
        /// or styles reach the child controls here even though they bypass the CLR setters below.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Names not listed, such as Key or IsRadio, need no child update and fall through
            // untouched.
            switch (propertyName)
            {
                case nameof(IsToggled):
                    // Keeps the inner CheckBox's visual state in line with this control.
                    CheckBox.IsToggled = IsToggled;
                    break;
                case nameof(TextColor):
                    ContentLabel.TextColor = TextColor;
                    // The icon shares the label's color so both read as one line of content.
                    ContentIcon.TextColor = TextColor;
                    break;
                case nameof(FontSize):
                    ContentLabel.FontSize = FontSize;
                    break;
                case nameof(FontAttributes):
                    ContentLabel.FontAttributes = FontAttributes;
                    break;
                case nameof(Text):
                    ContentSpan.Text = Text;
                    break;
                case nameof(Color):
                    SetColor();
                    break;
                case nameof(SubText):
                    SetSubText();
                    break;
                case nameof(CheckBoxColor):
                    CheckBox.TextColor = CheckBoxColor;
                    break;
                case nameof(Icon):
                // Icon and AwesomeStyle share a case because SetFont needs both to produce the
                // glyph and its font.
                case nameof(AwesomeStyle):
                    SetFont();
                    break;
            }
        }

        /// <summary>
        /// Each setter below returns early when the value is unchanged, so repeated assignments
        /// cause no extra notifications or child updates.
        /// </summary>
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

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set
            {
                if (FontSize == value)
                    return;

                SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set
            {
                if (Text == value)
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set
            {
                if (SubText == value)
                    return;

                SetValue(SubTextProperty, value);
                OnPropertyChanged();
            }
        }

        public Color CheckBoxColor
        {
            get => (Color)GetValue(CheckBoxColorProperty);
            set
            {
                if (Equals(CheckBoxColor, value))
                    return;

                SetValue(CheckBoxColorProperty, value);
                OnPropertyChanged();
            }
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set
            {
                if (Equals(Color, value))
                    return;

                SetValue(ColorProperty, value);
                OnPropertyChanged();
            }
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set
            {
                if (Equals(TextColor, value))
                    return;

                SetValue(TextColorProperty, value);
                OnPropertyChanged();
            }
        }

        public FontAttributes FontAttributes
        {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set
            {
                if (FontAttributes == value)
                    return;

                SetValue(FontAttributesProperty, value);
                OnPropertyChanged();
            }
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
            set
            {
                if (AwesomeStyle == value)
                    return;

                SetValue(AwesomeStyleProperty, value);
                OnPropertyChanged();
            }
        }

        public AwesomeCharV6 Icon
        {
            get => (AwesomeCharV6)GetValue(IconProperty);
            set
            {
                if (Icon == value)
                    return;

                SetValue(IconProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored in a field rather than a bindable property, so bindings cannot target it;
        /// equality uses object.Equals, so boxed values compare by value.
        /// </summary>
        public object Key
        {
            get => _key;
            set
            {
                if (Equals(_key, value))
                    return;

                _key = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plays the same tap animation on the inner CheckBox as a real tap does, without changing
        /// IsToggled.
        /// </summary>
        public async Task Animate()
        {
            await AnimationHelper.TapButtonAnimation(CheckBox);
        }

        private void SetFont()
        {
            // Looks up the glyph for Icon and appends a space so the icon does not touch the text
            // that follows it.
            ContentIcon.Text = $"{AwesomeV6.Icons[Icon]} ";
            // The font family depends on AwesomeStyle, so the same Icon can render in different
            // styles.
            var fontFile = FontHelper.GetFontFile(AwesomeStyle);
            ContentIcon.FontFamily = fontFile;
        }

        public LineBreakMode LineBreakMode
        {
            get => _lineBreakMode;
            set
            {
                if (_lineBreakMode == value)
                    return;

                _lineBreakMode = value;
                OnPropertyChanged();
                // Written after the notification and only on a real change; the label keeps its
                // own setting until this setter changes the field.
                ContentLabel.LineBreakMode = value;
            }
        }

        /// <summary>
        /// Puts the item in radio mode: once on, a user tap or toggle cannot switch it off. Only
        /// code, such as UncheckRadios, can clear it.
        /// </summary>
        public bool IsRadio
        {
            get => _isRadio;
            set
            {
                if (_isRadio == value)
                    return;

                _isRadio = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler<ToggledEventArgs> Toggled;

        /// <summary>
        /// The swatch is added or removed on demand rather than kept hidden, so a null Color takes
        /// it out of the layout entirely.
        /// </summary>
        private void SetColor()
        {
            if (Color is null)
            {
                if (_colorBox is null)
                    return;

                // Removes the swatch from this control's children before dropping the reference,
                // so a later non-null Color builds a fresh one.
                Children.Remove(_colorBox);
                _colorBox = null;

                return;
            }

            if (_colorBox is null)
            {
                _colorBox = new BoxView
                {
                    HeightRequest = 25,
                    WidthRequest = 20,
                    Margin = new Thickness(4, 4, 0, 4)
                };

                // Placed in column 1 of this grid; the fixed 20x25 size with a 4-unit margin on
                // every side but the right keeps it small beside the text.
                Grid.SetColumn(_colorBox, 1);
                Add(_colorBox);
            }


            // Runs for both a new swatch and an existing one, so a color change reuses the same
            // BoxView.
            _colorBox.Color = Color;
        }

        private void SetSubText()
        {
            // The leading space separates the sub-text from the main span; a null SubText leaves
            // only that single space.
            SubContentSpan.Text = $" {SubText}";
        }

        /// <summary>
        /// Async void because it is an event handler; the animation finishes before the state
        /// flips, so Toggled fires after the visual feedback.
        /// </summary>
        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // An already-on radio ignores taps, so the user cannot leave a group with nothing
            // selected.
            if (IsRadio && IsToggled)
                return;

            await AnimationHelper.TapButtonAnimation(CheckBox);

            IsToggled = !IsToggled;
            // The event carries the new state, read after the flip.
            Toggled?.Invoke(this, new ToggledEventArgs(IsToggled));
        }

        private void CheckBox_OnToggled(object sender, ToggledEventArgs e)
        {
            // The inner CheckBox has already changed its own state, so for an on radio it is
            // forced back to true to match IsToggled instead of leaving it visually off.
            if (IsRadio && IsToggled)
            {
                CheckBox.IsToggled = true;
                return;
            }

            // This flips IsToggled rather than copying e.Value, so the control's state is the
            // source of truth for the new value.
            IsToggled = !IsToggled;
            Toggled?.Invoke(this, new ToggledEventArgs(IsToggled));
        }

        /// <summary>
        /// Switches off every item in the sequence except the one passed as except. A null except
        /// clears all of them, and items already off are left alone because of the setter's
        /// equality check.
        /// </summary>
        public static void UncheckRadios(IEnumerable<CheckBoxLabel> radioList, CheckBoxLabel except)
        {
            foreach (var radio in radioList)
            {
                if (radio == except)
                    continue;

                radio.IsToggled = false;
            }
        }
    }
}
