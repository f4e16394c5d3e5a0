using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Mobile.Core.Extensions;

namespace LannoTix.Core.Converters;

/// <summary>
/// File size in bytes shown as text with one decimal, as the documents list shows it ("1,2 Mo");
/// a value that is not a size shows nothing.
/// </summary>
public class SizeToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value switch
        {
            long size => size.ToFileSize(1),
            int size => ((long)size).ToFileSize(1),
            _ => null
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
