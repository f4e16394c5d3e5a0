using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

/// <summary>
/// Hides the element (IsVisible false) when the bound text is null or empty.
/// </summary>
public class EmptyStringToCollapseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !string.IsNullOrEmpty(value?.ToString());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// Shows the converter parameter (for example "Non fourni") in place of a null or empty text.
/// </summary>
public class EmptyStringToMessageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var text = value?.ToString();
        return string.IsNullOrEmpty(text) ? parameter?.ToString() : text;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
