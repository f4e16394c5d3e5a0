/*
 * Formats a non-empty NIR string for display with FormatNir and trims it. Converting back strips
 * every space, so the bound property holds the number without separators. Null or empty input
 * gives null in both directions.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Extensions;

namespace LannoTix.Core.Converters.Billing;

public class NirConverter : IValueConverter
{
    public object? Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        if( value is string nir && !string.IsNullOrEmpty( nir ) )
            return nir.FormatNir().Trim();
        return null;
    }

    public object? ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        if( value is not string nir || string.IsNullOrEmpty( nir ) )
            return null;
        return nir.Replace( " ", "" );
    }
}
