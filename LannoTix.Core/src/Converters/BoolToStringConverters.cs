using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

/// <summary>
/// Counterpart of InverseBoolToStringConverter: true gives "Oui", anything else "Non".
/// </summary>
public class BoolToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? "Oui" : "Non";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/// <summary>
/// State of a device permission: true gives "Autorisé", anything else "Non autorisé".
/// </summary>
public class BoolToAuthorizedConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? "Autorisé" : "Non autorisé";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
