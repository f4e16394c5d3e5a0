/*
 * Maps a NotificationType to its glyph through Dictionaries.NotificationTypeIconChar. Null,
 * non-NotificationType values and types without an entry all show QuestionCircle.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Converters;

public class NotificationIconConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        // The as-cast to a nullable enum yields null instead of throwing for other types.
        var notificationType = value as NotificationType?;
        if( notificationType == null )
            return AwesomeCharV6.QuestionCircle;
        return Dictionaries.NotificationTypeIconChar.TryGetValue( notificationType.Value, out var iconType ) ? iconType : AwesomeCharV6.QuestionCircle;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
