using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

/// <summary>
/// True when the bound enum value is the one given as converter parameter.
/// </summary>
public class EnumToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null && value.Equals(parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
