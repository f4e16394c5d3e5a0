using System;
using System.Globalization;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Converters;

/// <summary>
/// Gives the first colour for a selected item (true) and the second for any other.
/// </summary>
public class SelectedColorConverter : IValueConverter
{
    private readonly Color _selected;
    private readonly Color _unselected;

    public SelectedColorConverter(Color selected, Color unselected)
    {
        _selected = selected;
        _unselected = unselected;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? _selected : _unselected;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
