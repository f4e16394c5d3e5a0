using System;
using System.Collections;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Mobile.Core.Extensions
{
    /// <summary>
    /// Convertisseur XAML qui affiche le libellé d'une valeur de T pris dans DisplayValues, ou
    /// DefaultValue quand la valeur n'y est pas.
    /// </summary>
    public class DictionaryConverters<T> : IValueConverter
    {
        public IDictionary DisplayValues { get; set; }

        public string DefaultValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is T key && DisplayValues != null && DisplayValues.Contains(key))
                return DisplayValues[key];

            return DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
