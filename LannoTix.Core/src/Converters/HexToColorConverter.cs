/*
 * Turns a hex color string into a MAUI Color with Color.FromArgb and falls back to white for null,
 * empty or non-string values; converting back is not supported.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Converters;

public class HexToColorConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) =>
        value is string str && !string.IsNullOrEmpty( str ) ? Color.FromArgb( str ) : Colors.White;

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
