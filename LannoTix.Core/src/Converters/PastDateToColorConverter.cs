using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Theme = LannoTix.Core.Views.Theme;

namespace LannoTix.Core.Converters;

/// <summary>
/// Colour of a date: the error colour once it is past, the cell text colour otherwise (no date
/// included).
/// </summary>
public class PastDateToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is DateTime date && date < DateTime.Now ? Theme.ErrorColor : Theme.CellForegroundColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
