/*
 * A Label that shows TextWhenNull in italics with Theme.NoInfoColor whenever TextNullable is null
 * or empty, and restores the label's own color and font attributes once real text arrives.
 * SetNullableText saves the current color and attributes before switching to the placeholder look.
 * The TextColor override keeps recording colors set from outside, while still forcing the
 * placeholder color during the empty state.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace LannoTix.Core.Views.UserControls
{
    public class LabelNullable : Label
    {
        #region Fields

        /// <summary>
        /// The last non-placeholder text color, restored when the text becomes non-empty; it stays
        /// null until such a color is seen.
        /// </summary>
        private Color _textColor;

        /// <summary>
        /// Stays null if the label was already italic the first time it switched to the
        /// placeholder; in that case the italics remain after text returns.
        /// </summary>
        private FontAttributes? _fontAttributes;

        private string _textWhenNull;

        private bool _isNull = false;

        #endregion

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // A color set while the placeholder is showing is stored for later and then overridden
            // again with NoInfoColor. Setting that same color again raises no further change, so
            // the nested call stops there.
            if (propertyName == "TextColor")
            {
                if (this.TextColor != Theme.NoInfoColor)
                {
                    this._textColor = this.TextColor;
                }

                if (_isNull)
                {
                    base.TextColor = Theme.NoInfoColor;
                }
            }
        }

        #region Bindable properties

        #region TextNullable

        public static readonly BindableProperty TextNullableProperty =
            BindableProperty.Create(nameof(TextNullable), typeof(string), typeof(LabelNullable), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: TextNullableChanged);

        /// <summary>
        /// Runs for every change of TextNullable, including changes from bindings, so the displayed
        /// text and look follow the bound value.
        /// </summary>
        private static void TextNullableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LabelNullable).SetNullableText((string)newValue);
        }

        public string TextNullable
        {
            get => (string)GetValue(TextNullableProperty);

            set
            {
                if (string.Equals(TextNullable, value))
                    return;

                SetValue(TextNullableProperty, value);
                OnPropertyChanged();
            }
        }
        #endregion

        #endregion

        #region Properties

        public string TextWhenNull
        {
            get => _textWhenNull;
            set
            {
                if (string.Equals(_textWhenNull, value))
                    return;
                _textWhenNull = value;

                OnPropertyChanged();
                // Reapplies the current value so that a new placeholder shows at once while the
                // label is empty.
                SetNullableText(this.TextNullable);
            }
        }

        #endregion

        #region Private methods

        private void SetNullableText(string text)
        {
            // An empty string counts as null, so both show the placeholder.
            if (string.IsNullOrEmpty(text))
            {
                _isNull = true;
                base.Text = this.TextWhenNull;

                // Skips saving when the label already has the placeholder color, so repeated empty
                // values do not overwrite the remembered color.
                if (!object.Equals(base.TextColor, Theme.NoInfoColor))
                {
                    _textColor = base.TextColor;
                }

                if (base.FontAttributes != FontAttributes.Italic)
                {
                    _fontAttributes = base.FontAttributes;
                }

                base.TextColor = Theme.NoInfoColor;
                base.FontAttributes = FontAttributes.Italic;
            }
            else
            {
                _isNull = false;
                base.Text = text;

                if (_textColor != null)
                {
                    base.TextColor = _textColor;
                }

                if (_fontAttributes != null)
                {
                    base.FontAttributes = _fontAttributes.Value;
                }
            }
        }

        #endregion
    }
}
