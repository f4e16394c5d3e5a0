using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

public class InverseBoolConverter : IValueConverter
{
    /// <summary>
    /// Anything that is not true gives true, so a null binding shows the element.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not true;
    }
}
