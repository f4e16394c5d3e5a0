/*
 * Shows a message box made of three parts: a header with title text (plus an icon everywhere
 * except WinUI), a body text label and an optional extra view. Setting Text or Title reaches
 * OnPropertyChanged, which copies the value into the XAML labels and makes them visible. Setting
 * MessageType recolours the stroke, box view, title and icon, and picks the icon glyph. BsContent
 * swaps a single view inside the content panel.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Microsoft.Maui.Graphics;
using Mobile.Core.Models.Api;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public partial class BsCallout
{
    #region Dependency properties declaration

    public static readonly BindableProperty TextProperty = BindableProperty.Create(
        nameof(Text), typeof(string), typeof(BsCallout), null, BindingMode.TwoWay);

    public static readonly BindableProperty TitleProperty = BindableProperty.Create(
        nameof(Title), typeof(string), typeof(BsCallout), null, BindingMode.TwoWay);

    #endregion

    /// <summary>
    /// Stored in a plain field rather than a BindableProperty, unlike Text and Title.
    /// </summary>
    private MessageType _messageType;

    private View _bsContent;

    /// <summary>
    /// These spans are built in code and kept so that later title and colour changes update the
    /// header's FormattedText in place. The icon span stays null on WinUI.
    /// </summary>
    private readonly Span _titleSpan;
    private readonly AwesomeSpanV6 _iconSpan;

    public BsCallout()
    {
        InitializeComponent();

        _titleSpan = new Span
        {
            FontSize = 18,
            FontAttributes = FontAttributes.Bold,
        };

        // On WinUI the header holds only the title span, so _iconSpan is never created there and
        // SetMessageBoxColors must check it for null.
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            HeaderLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    _titleSpan
                }
            };
        }
        else
        {
            _iconSpan = new AwesomeSpanV6
            {
                FontSize = 18,
            };

            HeaderLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    _iconSpan,
                    _titleSpan
                }
            };
        }
    }

    /// <summary>
    /// Runs both for setter calls and for changes made through the bindable properties, so the
    /// labels update either way. This is the only place in the class that makes the labels visible.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Text):
                TextLabel.Text = Text;
                TextLabel.IsVisible = true;
                break;
            case nameof(Title):
                // The leading space separates the title from the icon glyph placed before it.
                _titleSpan.Text = " " + Title;
                HeaderLabel.IsVisible = true;
                break;
        }
    }

    public MessageType MessageType
    {
        get => _messageType;
        set
        {
            // SetMessageBoxColors is only called from here, so the initial value gets no colours
            // until a different one is set.
            if (_messageType == value) return;
            _messageType = value;
            OnPropertyChanged();

            SetMessageBoxColors();
        }
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (string.Equals(Text, value, StringComparison.Ordinal)) return;
            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set
        {
            if (string.Equals(Title, value, StringComparison.Ordinal)) return;
            SetValue(TitleProperty, value);
            OnPropertyChanged();
        }
    }

    public View BsContent
    {
        get => _bsContent;
        set
        {
            if (Equals(_bsContent, value)) return;
            
            // Only one extra view is held: the previous one is removed from the panel before the
            // new one is added.
            if (_bsContent != null) ContentPanel.Children.Remove(_bsContent);
            ContentPanel.Add(value);
            _bsContent = value;
            OnPropertyChanged();
        }
    }

    private void SetMessageBoxColors()
    {
        switch (MessageType)
        {
            // Each case sets one colour on the stroke, box view and title, and on the icon only
            // when the icon span exists.
            case MessageType.Warning:
                Stroke = Color.FromArgb("#f0ad4e");
                BoxView.Color = Color.FromArgb("#f0ad4e");
                _titleSpan.TextColor = Color.FromArgb("#f0ad4e");
                if (_iconSpan != null)
                {
                    _iconSpan.TextColor = Color.FromArgb("#f0ad4e");
                    _iconSpan.Icon = AwesomeCharV6.fa_exclamation_triangle;
                }

                break;
            case MessageType.Error:
                Stroke = Color.FromArgb("#d9534f");
                BoxView.Color = Color.FromArgb("#d9534f");
                _titleSpan.TextColor = Color.FromArgb("#d9534f");
                if (_iconSpan != null)
                {
                    _iconSpan.TextColor = Color.FromArgb("#d9534f");
                    _iconSpan.Icon = AwesomeCharV6.fa_times_circle;
                }

                break;
            case MessageType.Success:
                Stroke = Color.FromArgb("#5cb85c");
                BoxView.Color = Color.FromArgb("#5cb85c");
                _titleSpan.TextColor = Color.FromArgb("#5cb85c");
                if (_iconSpan != null)
                {
                    _iconSpan.TextColor = Color.FromArgb("#5cb85c");
                    _iconSpan.Icon = AwesomeCharV6.fa_check_square;
                }

                break;
            case MessageType.Information:
            case MessageType.Downloading:
                Stroke = Color.FromArgb("#5bc0de");
                BoxView.Color = Color.FromArgb("#5bc0de");
                _titleSpan.TextColor = Color.FromArgb("#5bc0de");
                if (_iconSpan != null)
                {
                    _iconSpan.TextColor = Color.FromArgb("#5bc0de");
                    _iconSpan.Icon = AwesomeCharV6.fa_info_circle;
                }

                break;
                // None shares the Information colour but uses its own icon.
                case MessageType.None:
                Stroke = Color.FromArgb("#5bc0de");
                BoxView.Color = Color.FromArgb("#5bc0de");
                _titleSpan.TextColor = Color.FromArgb("#5bc0de");
                if (_iconSpan != null)
                {
                    _iconSpan.TextColor = Color.FromArgb("#5bc0de");
                    _iconSpan.Icon = AwesomeCharV6.fa_envelope;
                }

                break;
            default:
                // An unlisted value throws only after the MessageType setter has already stored it
                // and raised the change notification.
                throw new ArgumentOutOfRangeException();
        }
    }
}
