/*
 * A radio-style item that draws its selected state with colors. It shows a filled blue badge and a
 * light blue content background when selected, and an outlined grey badge on a transparent
 * background when not.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioItemView : RadioButtonBase
    {
        /// <summary>
        /// These are created once and shared by every instance.
        /// </summary>
        private static readonly Color _activeBadgeColor = Color.FromArgb("#2196F3");
        private static readonly Color _inactiveBadgeColor = Color.FromArgb("#9E9E9E");
        private static readonly Color _contentColorActive = Color.FromArgb("#BBDEFB");

        public RadioItemView()
        {
            InitializeComponent();

            // Each new item starts in the unselected look.
            SetRadioButton(false);
        }

        /// <summary>
        /// The badge colors swap between stroke and fill, so only one of them is ever visible. The
        /// content frame does the same with its background and its outline.
        /// </summary>
        protected override void SetRadioButton(bool isSelected)
        {
            if (isSelected)
            {
                Ellipse.Stroke = Colors.Transparent;
                Ellipse.Fill = _activeBadgeColor;
                ContentFrame.BackgroundColor = _contentColorActive;
                ContentFrame.Stroke = Colors.Transparent;
            }
            else
            {
                Ellipse.Stroke = _inactiveBadgeColor;
                Ellipse.Fill = Colors.Transparent;
                ContentFrame.BackgroundColor = Colors.Transparent;
                ContentFrame.Stroke = Color.FromArgb("#FFF6F7FB");
            }
        }

        /// <summary>
        /// The text is shown in the title label.
        /// </summary>
        protected override void SetText(string text)
        {
            TitleLabel.Text = text;
        }
    }
}
