/*
 * Returns true when a bound list holds at least as many items as the int converter parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

public class ListCountVisibilityConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        var list = value as IEnumerable<object>;
        var numResults = (int)parameter;
        // For a null or non-IEnumerable<object> value, the lifted comparison null >= n is false.
        return list?.Count() >= numResults;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
