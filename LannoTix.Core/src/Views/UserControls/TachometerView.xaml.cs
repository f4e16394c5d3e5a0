/*
 * Backs a XAML-defined gauge whose named parts (a circle, a percentage label, an optional caption
 * and the first grid row) are created by InitializeComponent and then driven from code. Bindable
 * properties raise OnPropertyChanged, which copies the new value into the matching child element,
 * while TachometerHeight and PercentageTextSize write straight to the children from their own
 * setters. Setting Animate to true stops Percentage changes from reaching the percentage label.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Views.UserControls
{
    public partial class TachometerView : Microsoft.Maui.Controls.Grid
    {
        /// <summary>
        /// Cached so the setter can skip an unchanged value without reading the row or circle sizes
        /// back.
        /// </summary>
        private int _tachometerHeight;
        private double _percentageTextSize;
        private float _oldPercentage;
        
        /// <summary>
        /// Defaults to 0 and binds two-way, so a value set on the view is pushed back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty PercentageProperty =
            BindableProperty.Create(
                "Percentage",
                typeof(float),
                typeof(TachometerView), 0f, BindingMode.TwoWay);

		public static readonly BindableProperty PercentageThresholdProperty =
            BindableProperty.Create(
                "PercentageThreshold",
                typeof(float),
                typeof(TachometerView), 0f, BindingMode.TwoWay);
		
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "Text",
                typeof(string),
                typeof(TachometerView), null, BindingMode.TwoWay);
		
        /// <summary>
        /// Black until set, and applied to the circle's stroke only when it changes, so the XAML
        /// stroke is in effect until then.
        /// </summary>
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(
                "StrokeColor",
                typeof(Color),
                typeof(TachometerView),
                Microsoft.Maui.Graphics.Colors.Black, BindingMode.TwoWay);
		
        public TachometerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Switches on the changed property's name, updates only the child that displays it, and
        /// then passes the name on to the base class.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
			{
				case nameof(this.Percentage):
                    // While animating, the label is left alone, so whatever value Percentage holds
                    // when Animate turns back off is not shown until Percentage changes again.
                    if (Animate)
                        break;
                    SetPercentage(this.Percentage);
                    break;
				case nameof(this.Text):
					TextLabel.Text = this.Text;
					// Hides the caption for both null and empty text, so it takes no space when
					// there is nothing to show.
					TextLabel.IsVisible = !string.IsNullOrEmpty(Text);
					break;
				case nameof(this.StrokeColor):
					CircleIndicator.Stroke = this.StrokeColor;
					break;
				default:
					break;
			}
            base.OnPropertyChanged(propertyName);
        }
        
        /// <summary>
        /// Formats with the custom "#" pattern, which rounds to a whole number, so 42.6 shows as
        /// "43%", and 0 gives an empty number and shows just "%".
        /// </summary>
        private void SetPercentage(float percentage)
		{
			 TextIndicator.Text = percentage.ToString("#") + "%";
		}

		bool _animate;
        public bool Animate { get { return _animate; } set { if (_animate == value) { return; } _animate = value; OnPropertyChanged("Animate"); } }
		
		public Color StrokeColor { get { return (Color)GetValue(StrokeColorProperty); } set { if (object.Equals(this.StrokeColor, value)) { return; } this.SetValue(StrokeColorProperty, value); OnPropertyChanged("StrokeColor"); } }
		
		public float Percentage { get { return (float)GetValue(PercentageProperty); } set { if (this.Percentage == value) { return; } this.SetValue(PercentageProperty, value); OnPropertyChanged("Percentage"); } }
		
		public float PercentageThreshold { get { return (float)GetValue(PercentageThresholdProperty); } set { if (this.PercentageThreshold == value) { return; } this.SetValue(PercentageThresholdProperty, value); OnPropertyChanged("PercentageThreshold"); } }
		
		public string Text { get { return (string)GetValue(TextProperty); } set { if (string.Equals(this.Text, value, StringComparison.Ordinal)) { return; } this.SetValue(TextProperty, value); OnPropertyChanged("Text"); } }

		public int TachometerHeight
		{
			get
			{
				return _tachometerHeight;
			}
			set
			{
				if (_tachometerHeight == value)
					return;
				// The row and the circle get the same value for height and width, so the circle
				// stays square and fills the first row exactly.
				FirstRowDefinition.Height = value;
				CircleIndicator.HeightRequest = value;
				CircleIndicator.WidthRequest = value;
				_tachometerHeight = value;
				OnPropertyChanged("TachometerHeight");
			}
		}
		
		public double PercentageTextSize
		{
			get
			{
				return _percentageTextSize;
			}
			set
			{
				if (_percentageTextSize == value)
					return;
				
				// Only the percentage label's font changes; the caption keeps its own size.
				TextIndicator.FontSize = value;
				_percentageTextSize = value;
				OnPropertyChanged("PercentageTextSize");
			}
		}
    }
}
