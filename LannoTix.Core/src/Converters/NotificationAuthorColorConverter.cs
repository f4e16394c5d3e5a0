/*
 * Picks a theme box color for a bound notification author value, for use as a one-way MAUI value
 * converter whose reverse direction throws.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Views.UserControls;
using Theme = LannoTix.Core.Views.Theme;

namespace LannoTix.Core.Converters;

public class NotificationAuthorColorConverter : IValueConverter
{
    /// <summary>
    /// Patient authors get green, every other author blue, and a missing author gray.
    /// </summary>
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        // Anything that is not a boxed NotificationAuthor, such as a string, also becomes null
        // here and so gets gray.
        var notificationAuthor = value as NotificationAuthor?;
        if( notificationAuthor == null )
            return Theme.BoxGrayColor;
        return notificationAuthor != NotificationAuthor.Patient ? Theme.BoxBlueColor : Theme.BoxGreenColor;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
