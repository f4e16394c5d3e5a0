using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Theme = LannoTix.Core.Views.Theme;

namespace LannoTix.Core.Converters;

/// <summary>
/// Background of a selectable item: the title colour once selected (true), white otherwise, as
/// the calendar's statistic buttons.
/// </summary>
public class SelectedItemBackgroundColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? Theme.TitleColor : Colors.White;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Text of a selectable item, the reverse of its background: white once selected, the title
/// colour otherwise.
/// </summary>
public class SelectedItemTextColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? Colors.White : Theme.TitleColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
