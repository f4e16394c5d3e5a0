/*
 * Returns true when the bound int equals the int converter parameter. Converting back, true gives
 * the parameter and false gives 0; both casts require boxed ints.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

public class IntToBoolConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        int intValue = (int)value;
        int convParameter = (int)parameter;
        return intValue == convParameter;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        return (bool)value ? (int)parameter : 0;
    }
}
