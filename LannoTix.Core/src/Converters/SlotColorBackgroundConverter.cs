/*
 * Turns a nullable SlotColor into a background Color: null gives PurpleA100, and any other value
 * is resolved from Dictionaries.CancelledSlotColors through MaterialTheme.GetColor. The public
 * static method offers the same mapping outside bindings.
 */
using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Converters;

public class SlotColorBackgroundConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) =>
        SlotColorToBackgroundColor( (SlotColor?)value );

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) =>
        throw new NotImplementedException();

    public static Color SlotColorToBackgroundColor( SlotColor? slotColor )
    {
        if( slotColor == null )
            return MaterialHelper.EnumToColor( MaterialColorEnum.PurpleA100 );
        return MaterialTheme.GetColor( Dictionaries.CancelledSlotColors, slotColor.Value );
    }
}
