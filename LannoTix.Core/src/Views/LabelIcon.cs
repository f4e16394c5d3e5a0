/*
 * Shows an icon glyph followed by a title inside one label, built as a formatted string of two
 * spans. The bindable properties hold the state. The constructor copies their defaults into the
 * spans, and the property-change override then pushes each later change into the matching span.
 */
using Mobile.Core.Views.AwesomeV6;
using Icons = Mobile.Core.Resources.Assets.AwesomeIcons;

namespace LannoTix.Core.Views
{
    public class LabelIcon : Label
    {
        /// <summary>
        /// Defaults are the solid style, the user icon, no title, an icon size of 20 and a title
        /// size of 18, and all of them bind two-way.
        /// </summary>
        public static readonly BindableProperty AwesomeStyleProperty = BindableProperty.Create(nameof(AwesomeStyle), typeof(AwesomeStyleV6), typeof(LabelIcon), AwesomeStyleV6.FontSolid, BindingMode.TwoWay);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(AwesomeCharV6), typeof(LabelIcon), Icons.User, BindingMode.TwoWay);
        /// <summary>
        /// The null default leaves the text span empty until a title is set, since the constructor
        /// never copies the title into it.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LabelIcon), default(string), BindingMode.TwoWay);
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(LabelIcon), 20.0, BindingMode.TwoWay);
        public static readonly BindableProperty TitleSizeProperty = BindableProperty.Create(nameof(TitleSize), typeof(double), typeof(LabelIcon), 18.0, BindingMode.TwoWay);

        /// <summary>
        /// Kept as fields so that updates reach the same span objects that sit in FormattedText.
        /// </summary>
        private readonly AwesomeSpanV6 _icon;
        private readonly Span _text;

        /// <summary>
        /// Span order fixes the layout: icon first, then title.
        /// </summary>
        public LabelIcon() { _icon = new AwesomeSpanV6(); _text = new Span(); FormattedText = new FormattedString(); FormattedText.Spans.Add(_icon); FormattedText.Spans.Add(_text); _icon.Icon = Icon; _icon.AwesomeStyle = AwesomeStyle; _icon.FontSize = IconSize; _text.FontSize = TitleSize; }

        /// <summary>
        /// Setters skip equal values and raise change themselves, which is what pushes values into
        /// the spans.
        /// </summary>
        public AwesomeStyleV6 AwesomeStyle { get { return (AwesomeStyleV6)GetValue(AwesomeStyleProperty); } set { if (AwesomeStyle == value) return; SetValue(AwesomeStyleProperty, value); OnPropertyChanged(); } }
        public AwesomeCharV6 Icon { get { return (AwesomeCharV6)GetValue(IconProperty); } set { if (Icon == value) return; SetValue(IconProperty, value); OnPropertyChanged(); } }
        /// <summary>
        /// Ordinal comparison means a title that differs only in letter case still counts as a
        /// change.
        /// </summary>
        public string Title { get { return (string)GetValue(TitleProperty); } set { if (string.Equals(Title, value, StringComparison.Ordinal)) return; SetValue(TitleProperty, value); OnPropertyChanged(); } }
        public double IconSize { get { return (double)GetValue(IconSizeProperty); } set { if (IconSize == value) return; SetValue(IconSizeProperty, value); OnPropertyChanged(); } }
        public double TitleSize { get { return (double)GetValue(TitleSizeProperty); } set { if (TitleSize == value) return; SetValue(TitleSizeProperty, value); OnPropertyChanged(); } }

        /// <summary>
        /// Dispatches by property name, and the names of other properties fall through with no span
        /// touched.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = default(string))
        {
            // The base call runs first so the usual change notification still fires. A title of
            // "Home" then becomes " Home" in its span, and a null title becomes a lone space.
            base.OnPropertyChanged(propertyName);
            // Each property updates only its own span, so a change to one never rebuilds the whole
            // formatted text.
            if (propertyName == nameof(Icon)) _icon.Icon = Icon;
            else if (propertyName == nameof(AwesomeStyle)) _icon.AwesomeStyle = AwesomeStyle;
            else if (propertyName == nameof(Title)) _text.Text = " " + Title;
            else if (propertyName == nameof(IconSize)) _icon.FontSize = IconSize;
            else if (propertyName == nameof(TitleSize)) _text.FontSize = TitleSize;
        }
    }
}
