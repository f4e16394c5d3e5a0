/*
 * Returns the item count of a bound IEnumerable<object>, or 0 for null or any other value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.Maui.Controls;

namespace LannoTix.Core.Converters;

public class ListCountConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        var list = value as IEnumerable<object>;
        // Sequences of value types such as List<int> are not IEnumerable<object>, so they also
        // give 0.
        return value is IEnumerable<object> ? list!.Count() : 0;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
