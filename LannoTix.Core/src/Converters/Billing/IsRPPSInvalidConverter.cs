/*
 * Multi-binding converter that returns true only when an RPPS number and its key are both
 * non-empty strings, RGInformationPrestation.IsCleRPPSValid rejects the pair, and an optional
 * third bound value is not false. Every other input returns false.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Calnotia.Billing.RG;

namespace LannoTix.Core.Converters.Billing;

internal class IsRPPSInvalidConverter : IMultiValueConverter
{
    public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
        if( values == null || !targetType.IsAssignableFrom( typeof(bool) ) )
            return false;

        if( values.Length < 2 )
            return false;

        if( values[0] is not string rpps || values[1] is not string key )
            return false;

        if( string.IsNullOrEmpty( rpps ) || string.IsNullOrEmpty( key ) )
            return false;
 
        var isVisibleCondition = true;
        // A third value that is null or not a bool counts as true, so the check stays active.
        if( values.Length >= 3 )
            isVisibleCondition = values[2] as bool? ?? true;

        return !RGInformationPrestation.IsCleRPPSValid( rpps, key ) && isVisibleCondition;
    }

    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
        throw new NotImplementedException();
    }
}
