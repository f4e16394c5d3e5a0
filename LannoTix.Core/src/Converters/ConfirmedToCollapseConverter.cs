using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Converters;

/// <summary>
/// Hides the status line of a confirmed appointment; every other status is shown.
/// </summary>
public class ConfirmedToCollapseConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is not AppointmentStatus.Confirmed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
