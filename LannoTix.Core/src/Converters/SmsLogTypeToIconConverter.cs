/*
 * Chooses an AwesomeCharV6 glyph for each SmsType, with separate icons for reminder, by-day,
 * all-patients and summary messages.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Converters;

public class SmsLogTypeToIconConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        // Any other SmsType value throws ArgumentOutOfRangeException, so a new enum member needs
        // its own case here; a null value fails the cast.
        return (SmsType)value switch
        {
            SmsType.Reminder => AwesomeCharV6.MessageArrowRight,
            SmsType.ByDay => AwesomeCharV6.Calendar,
            SmsType.AllPatients => AwesomeCharV6.User_Users,
            SmsType.Summary => AwesomeCharV6.ListSquare,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
