/*
 * Reads the bound int as a bit mask and joins the AwesomeV6 glyphs of every Dictionaries.SlotIcons
 * entry whose key shares a bit with it.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Enums;
using Mobile.Core.Views.AwesomeV6;

namespace LannoTix.Core.Converters;

public class IntToSlotIconsConverter : IValueConverter
{
    public object? Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        int moduleFlags = (int)value;
        // A zero mask gives null, not an empty string.
        if( moduleFlags == 0 )
            return null;
        string concatenatedAssets = string.Empty;
        foreach( var (key, icon) in Dictionaries.SlotIcons )
        {
            // e.g. mask 5 matches keys containing bit 1 or bit 4; glyphs follow dictionary order,
            // and Trim drops the trailing space.
            if( ( (int)key & moduleFlags ) != 0 )
                concatenatedAssets += AwesomeV6.Icons[icon] + " ";
        }
        return concatenatedAssets.Trim();
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) =>
        throw new NotImplementedException();
}
