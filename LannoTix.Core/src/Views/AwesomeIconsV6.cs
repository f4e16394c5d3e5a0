/*
 * Shows several icons packed into one int. A null or zero Icons hides the label. Any other value
 * is turned into text by IntToIcon and makes the label visible.
 */
using LannoTix.Core.Helpers;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views
{
    public class AwesomeIconsV6 : AwesomeLabelV6
    {
        public AwesomeIconsV6()
        {
            CharacterSpacing = 2;
            // This goes through the base setter, which runs SetFont, so the label shows the
            // default Icon glyph until Icons is assigned.
            AwesomeStyle = Mobile.Core.Views.AwesomeV6.AwesomeStyleV6.Solid;
        }

        public static readonly BindableProperty IconsProperty =
            BindableProperty.Create(nameof(Icons), typeof(int?), typeof(AwesomeIconsV6), null);

        /// <summary>
        /// Base runs first. When Text is set below, base reapplies the Solid font file for the new
        /// text.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Icons))
            {
                if (!Icons.HasValue || Icons.Value == 0)
                {
                    IsVisible = false;
                }
                else
                {
                    var icons = Icons.Value;

                    Text = icons.IntToIcon();
                    IsVisible = true;
                }
            }
        }

        public int? Icons
        {
            get { return (int?) GetValue(IconsProperty); } 
            set
            {
                if (Icons.Equals(value))
                    return;
                SetValue(IconsProperty, value);
                OnPropertyChanged(nameof(Icons));
            }
        }
    }
}
