/*
 * Renders a section heading as one label whose formatted text holds two spans, an icon glyph
 * followed by title text, both in the theme's primary color. The Icon and Title setters each
 * update only their own span, so the span order fixed in the constructor decides the layout.
 */
using System;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Views.UserControls;

public class SectionTitle : Label
{
    private readonly AwesomeSpanV6 _iconSpan;
    private readonly Microsoft.Maui.Controls.Span _textSpan;
    private AwesomeCharV6 _icon;
    private string _title;

    public SectionTitle()
    {
        _iconSpan = new AwesomeSpanV6
        {
            FontSize = 20,
            AwesomeStyle = AwesomeStyleV6.Regular,
            TextColor = Theme.Primary
        };
        _textSpan = new Microsoft.Maui.Controls.Span
            { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), TextColor = Theme.Primary };
        FormattedText = new FormattedString();
        FormattedText.Spans.Add(_iconSpan);
        FormattedText.Spans.Add(_textSpan);
        Margin = new Thickness(0, 8, 0, 4);
    }

    public AwesomeCharV6 Icon
    {
        get => _icon;
        set
        {
            if (_icon == value)
                return;
            _iconSpan.Icon = value;
            _icon = value;
            OnPropertyChanged();
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;
            // A leading space separates the text from the icon, so for Title "Events" the span
            // shows " Events" while the Title getter still returns "Events".
            _textSpan.Text = " " + value; // Simulate padding
            _title = value;
            OnPropertyChanged();
        }
    }
}
