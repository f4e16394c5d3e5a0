using Microsoft.Maui.Controls;

namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Label qui affiche une icône : Text et FontFamily suivent Icon et AwesomeStyle, y compris
    /// quand ils sont liés ou posés par un style.
    /// </summary>
    public class AwesomeLabelV6 : Label
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(AwesomeLabelV6), AwesomeCharV6.THERMOMETER, propertyChanged: IconChanged);

        public static readonly BindableProperty AwesomeStyleProperty =
            BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(AwesomeLabelV6), AwesomeStyleV6.Regular, propertyChanged: IconChanged);

        public AwesomeCharV6 Icon
        {
            get => (AwesomeCharV6)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
            set => SetValue(AwesomeStyleProperty, value);
        }

        private static void IconChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var label = (AwesomeLabelV6)bindable;
            label.Text = AwesomeV6.Icons[label.Icon].ToString();
            label.FontFamily = AwesomeV6.FontFamily(label.AwesomeStyle);
        }

        /// <summary>
        /// Un Text posé directement (plusieurs glyphes) s'affiche aussi dans la police du style.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Text))
                FontFamily = AwesomeV6.FontFamily(AwesomeStyle);
        }
    }
}
