/*
 * Builds a data template showing each WeekDayFilter item as a Label whose text is bound to the
 * item itself.
 */
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Resources.Styles;

public partial class Templates : ResourceDictionary
{
    private static DataTemplate CreateWeekDayFilterTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            // The typed binding selects the whole filter value rather than one of its properties.
            label.SetBinding(Label.TextProperty, static (WeekDayFilter filter) => filter);
            return label;
        });
    }
}
