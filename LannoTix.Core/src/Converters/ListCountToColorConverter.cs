/*
 * Picks a material color from the length of a bound list: blue for up to two items, yellow for
 * three to five, red for more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Converters;

public class ListCountToColorConverter : IValueConverter
{
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
        var list = value as IEnumerable<object>;
        // The value must be an IEnumerable<object>. Count() enumerates it here and again on the
        // next test. For example, 4 items fails this test, passes the next one and returns yellow.
        if( list!.Count() <= 2 )
            return MaterialHelper.EnumToColor( MaterialColorEnum.BlueA400_2 );
        if( list!.Count() <= 5 )
            return MaterialHelper.EnumToColor( MaterialColorEnum.YellowA400_2 );

        return MaterialHelper.EnumToColor( MaterialColorEnum.Red );
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
