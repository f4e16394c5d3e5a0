/*
 * Appends row and column definitions to a MAUI Grid, either several equally sized ones at once or
 * a single one with an explicit size.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Extensions
{
    public static class GridExtension
    {
        /// <summary>
        /// Adds nb rows, each with value 1 in the given unit. With Star the rows share the space
        /// equally, and with the default Auto each row sizes to its content. An nb of zero or less
        /// adds nothing.
        /// </summary>
        public static void AddRows(this Grid grid, int nb, GridUnitType gridUnitType = GridUnitType.Auto)
        {
            for (var i = 0; i < nb; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, gridUnitType)
                });
            }
        }

        /// <summary>
        /// Unlike AddRows, the unit has no default here and must be passed.
        /// </summary>
        public static void AddColumns(this Grid grid, int nb, GridUnitType gridUnitType)
        {
            for (var i = 0; i < nb; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, gridUnitType)
                });
            }
        }

        /// <summary>
        /// Appends one row at the end of RowDefinitions; by default the value is a fixed height in
        /// device-independent units.
        /// </summary>
        public static void AddRow(this Grid grid, double value, GridUnitType unit = GridUnitType.Absolute)
        {
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(value, unit)
            });
        }

        public static void AddColumn(this Grid grid, double value, GridUnitType unit = GridUnitType.Absolute)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(value, unit)
            });
        }
    }
}
