/*
 * A titled, framed box that hosts arbitrary content, with an optional icon in the title. Four
 * bindable properties hold its state. Each CLR setter ignores equal values, stores the value with
 * SetValue and then raises a property change by name. The OnPropertyChanged override copies the
 * value onto the named child elements FrameIcon, FrameText and ContentBorder.
 */
#nullable disable
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls
{

    public partial class FrameBox : Grid
    {

        /// <summary>
        /// The Solid default is only pushed to FrameIcon once AwesomeStyle actually changes.
        /// </summary>
        public static readonly BindableProperty AwesomeStyleProperty = BindableProperty.Create("AwesomeStyle", typeof(AwesomeStyleV6), typeof(FrameBox), AwesomeStyleV6.Solid);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(FrameBox));
        public static readonly BindableProperty TitleIconProperty = BindableProperty.Create("TitleIcon", typeof(AwesomeCharV6), typeof(FrameBox), AwesomeCharV6.None);
        public static readonly BindableProperty InnerContentProperty = BindableProperty.Create("InnerContent", typeof(View), typeof(FrameBox));

        public FrameBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SetValue raises this override too, so values applied by bindings or styles reach the
        /// child elements, not only values set through the setters. Repeated calls for the same
        /// name just reassign the same values.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "InnerContent":
                    ContentBorder.Content = InnerContent;
                    break;
                case "AwesomeStyle":
                    FrameIcon.AwesomeStyle = AwesomeStyle;
                    break;
                case "TitleIcon":
                    // With no icon, the text gets 10 on both sides. With an icon, the icon takes
                    // the left 10 and the text gets 5 left and 10 right.
                    if (TitleIcon == AwesomeCharV6.None)
                    {
                        FrameIcon.IsVisible = false;
                        FrameText.Padding = new Thickness(10, 0);
                    }
                    else
                    {
                        FrameIcon.IsVisible = true;
                        FrameIcon.Icon = TitleIcon;
                        FrameIcon.Padding = new Thickness(10, 0, 0, 0);
                        FrameText.Padding = new Thickness(5, 0, 10, 0);
                    }

                    break;
            }
        }

        public string Title
        {
            // Interpolation turns an unset or null value into an empty string, never null.
            get => $"{GetValue(TitleProperty)}";
            set
            {
                // The comparison is ordinal, so titles differing only in case still count as a
                // change.
                if (string.Equals(Title, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(TitleProperty, value);
                OnPropertyChanged("Title");
            }
        }

        public AwesomeCharV6 TitleIcon
        {
            // Any stored value that is not an AwesomeCharV6 reads back as None.
            get => (GetValue(TitleIconProperty) as AwesomeCharV6?).GetValueOrDefault(AwesomeCharV6.None);
            set
            {
                if (TitleIcon == value)
                {
                    return;
                }

                SetValue(TitleIconProperty, value);
                OnPropertyChanged("TitleIcon");
            }
        }

        public View InnerContent
        {
            get => (View)GetValue(InnerContentProperty);
            set
            {
                // Views compare by reference here, so only a different instance counts as new
                // content.
                if (Equals(InnerContent, value))
                {
                    return;
                }

                SetValue(InnerContentProperty, value);
                OnPropertyChanged("InnerContent");
            }
        }

        public AwesomeStyleV6 AwesomeStyle
        {
            get => (AwesomeStyleV6)GetValue(AwesomeStyleProperty);
            set
            {
                if (AwesomeStyle == value)
                {
                    return;
                }

                SetValue(AwesomeStyleProperty, value);
                OnPropertyChanged("AwesomeStyle");
            }
        }
    }
}
