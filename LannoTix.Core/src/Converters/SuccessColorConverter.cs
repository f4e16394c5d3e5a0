using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Theme = LannoTix.Core.Views.Theme;

namespace LannoTix.Core.Converters;

/// <summary>
/// Background of a sent item: the success colour once sent (true), the error colour otherwise.
/// </summary>
public class SuccessColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? Theme.SucceedColor : Theme.ErrorColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
