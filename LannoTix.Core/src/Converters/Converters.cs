/*
 * Turns bound values into what MAUI views display: appointments and statuses into background and
 * text colors, booleans into colors or French yes/no text, dates into relative or fixed French
 * strings, minutes into "h:mm", lists into visibility flags, enums into descriptions, and a height
 * into a margin. Color choices go through tables in Dictionaries, picked by the physician's
 * SlotColor via MaterialTheme.GetColor. Date converters compare against DateTime.Now at conversion
 * time and mostly format with a fixed "FR-fr" culture, ignoring the binding's culture argument.
 * Each converter holds only static readonly fields, so one instance can be shared across bindings.
 * Every ConvertBack written here, except EnumToDescriptionConverter's, throws, so these suit
 * one-way bindings only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mobile.Core.Extensions;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Views.UserControls;
using Theme = LannoTix.Core.Views.Theme;
using Color = Microsoft.Maui.Graphics.Color;

namespace LannoTix.Core.Converters
{
    /// <summary>
    /// Background color for an Appointment or SmsLogItem row; any other value, null included, gets
    /// the fixed gray.
    /// </summary>
    public class AppointmentStatusColorConverter : IValueConverter
    {
        private static readonly Color GrayColor = Color.FromArgb("#e1e1e1");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AppointmentStatus status;
            bool isPrivate = false;

            // Only an Appointment carries IsPrivate; an SmsLogItem keeps isPrivate false.
            if (value is Appointment appointment)
            {
                status = appointment.Status;
                isPrivate = appointment.IsPrivate;
            }
            else if (value is SmsLogItem smsLogItem)
            {
                status = smsLogItem.Status;
            }
            else
            {
                return GrayColor;
            }

            // The slot color is always SlotColor.Blue here, whatever the physician, unlike
            // AppointmentStatusPhysicianColorConverter below.
            return Dictionaries.AppointmentStatusBackgroundColor(status, SlotColor.Blue, isPrivate);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// Background color that follows the appointment's physician color, with fixed greens
    /// overriding the table for private appointments in pending or confirmed states.
    /// </summary>
    public class AppointmentStatusPhysicianColorConverter : IValueConverter
    {
        private static readonly Color GrayColor = Color.FromArgb("#e1e1e1");
        private static readonly Color LightGreenColor = Color.FromArgb("#b3e4ab");
        private static readonly Color GreenColor = Color.FromArgb("#79D06A");
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Appointment appointment)
            {
                return GrayColor;
            }

            // An appointment with no Physician falls back to SlotColor.Blue, so the lookup always
            // has a key.
            SlotColor slotColor = appointment.Physician?.PhysicianColor ?? SlotColor.Blue;
            switch (appointment.Status)
            {
                case AppointmentStatus.ToBeConfirmed:
                    // Private pending appointments take LightGreenColor instead of the physician
                    // table, so they look alike whichever physician owns them.
                    return appointment.IsPrivate 
                        ? LightGreenColor 
                        : MaterialTheme.GetColor(Dictionaries.ToBeConfirmedSlotColors, slotColor);
                case AppointmentStatus.ToBeCancelled:
                    return appointment.IsPrivate 
                        ? LightGreenColor 
                        : MaterialTheme.GetColor(Dictionaries.ToBeCancelledSlotColors, slotColor);
                case AppointmentStatus.Confirmed:
                case AppointmentStatus.InWaitingRoow:
                case AppointmentStatus.Present:
                    return appointment.IsPrivate 
                        ? GreenColor
                        : MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, slotColor);
                // These three statuses share one table and ignore IsPrivate, so a private
                // cancelled appointment looks like any other cancelled one.
                case AppointmentStatus.NotConfirmed:
                case AppointmentStatus.Cancelled:
                case AppointmentStatus.Absent:
                    return MaterialTheme.GetColor(Dictionaries.CancelledSlotColors, slotColor);
                case AppointmentStatus.Available:
                    return GrayColor;
                default:
                    // A status value not listed above throws while the binding is evaluated, so
                    // adding an AppointmentStatus member needs a case here and in the text-color
                    // converter.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SlotColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unboxing cast: the bound value must be a boxed SlotColor, otherwise this throws;
            // it always reads the confirmed table, e.g. for a physician color swatch.
            SlotColor slotColor = (SlotColor) value;
            return MaterialTheme.GetColor(Dictionaries.ConfirmedSlotColors, slotColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// Text-color counterpart of AppointmentStatusPhysicianColorConverter, with the same status
    /// grouping and private overrides, but reading the *TextColors tables.
    /// </summary>
    public class AppointmentStatusPhysicianTextColorConverter : IValueConverter
    {
        private static readonly Color GrayColor = Color.FromArgb("#e1e1e1");
        private static readonly Color LightGreenColor = Color.FromArgb("#b3e4ab");
        private static readonly Color GreenColor = Color.FromArgb("#79D06A");
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Appointment appointment)
            {
                return GrayColor;
            }
            
            SlotColor slotColor = appointment.Physician?.PhysicianColor ?? SlotColor.Blue;
            switch (appointment.Status)
            {
                case AppointmentStatus.ToBeConfirmed:
                // Unlike the background converter, ToBeCancelled shares
                // ToBeConfirmedSlotTextColors rather than having a table of its own.
                case AppointmentStatus.ToBeCancelled:
                    return appointment.IsPrivate 
                        ? LightGreenColor 
                        : MaterialTheme.GetColor(Dictionaries.ToBeConfirmedSlotTextColors, slotColor);
                case AppointmentStatus.Confirmed:
                case AppointmentStatus.InWaitingRoow:
                case AppointmentStatus.Present:
                    return appointment.IsPrivate 
                        ? GreenColor
                        : MaterialTheme.GetColor(Dictionaries.ConfirmedSlotTextColors, slotColor);
                case AppointmentStatus.NotConfirmed:
                case AppointmentStatus.Cancelled:
                case AppointmentStatus.Absent:
                    return MaterialTheme.GetColor(Dictionaries.CancelledSlotTextColors, slotColor);
                case AppointmentStatus.Available:
                    return GrayColor;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class BoolToDisabledColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed false yields Theme.Primary; true, null or any non-bool value yields
            // Theme.SecondaryText.
            return value is false ? Theme.Primary : Theme.SecondaryText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true counts as true; null and non-bool values take the DARK_BLUE_70
            // branch.
            bool isTrue = value is true;
            // The enum member is turned into a string by MaterialHelper.EnumToString and that
            // string is parsed by Color.FromArgb, so it must be a valid hex color.
            return Color.FromArgb(isTrue ? MaterialHelper.EnumToString(Mobile.Core.Views.Materials.MaterialColorEnum.DARK_BLUE_100) 
                : MaterialHelper.EnumToString(Mobile.Core.Views.Materials.MaterialColorEnum.DARK_BLUE_70));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    public class InverseBoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inverted: false gives "Oui", while true, null or any other value gives "Non".
            return value is false ? "Oui" : "Non";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Short French label for a date, from most to least specific: today, same week, same year,
    /// other year.
    /// </summary>
    public class ShortDateConverter : IValueConverter
    {
        /// <summary>
        /// Fixed culture used for every format below, so day and month names are French whatever
        /// the device language.
        /// </summary>
        private static readonly CultureInfo CultureInfo = new ("FR-fr");
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-DateTime value gives an empty string, not an exception.
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var now = DateTime.Now.Date;
            var dt = date.Value;
            // Today is checked before IsSameWeek so the current day reads "Aujourd'hui" rather
            // than its weekday name.
            if (dt.Date == now.Date)
                return "Aujourd'hui";

            if (dt.IsSameWeek(now))
                return dt.ToString("dddd", CultureInfo);

            // E.g. a date later in the current year but outside this week gives abbreviated
            // weekday, day and month; "yy" is added only when the year differs.
            if (dt.Year == now.Year)
                return dt.ToString("ddd d MMM", CultureInfo);

            return dt.ToString("ddd d MMM yy", CultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// Relative age for log entries: minutes or hours for today, then the same week/year fallbacks
    /// as ShortDateConverter.
    /// </summary>
    public class LogDateConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            // Unlike the other date converters, now keeps its time of day, because the elapsed
            // minutes and hours are measured from it.
            var now = DateTime.Now;
            var dt = date.Value;
            if (dt.Date == now.Date)
            {
                // E.g. an entry 25 minutes old gives ml = 25 and "25 min"; the "0" format rounds,
                // so 100 minutes gives hl ≈ 1.67 and "2 h".
                var ml = (now - dt).TotalMinutes;
                if (ml > 0 && ml < 60)
                    return $"{ml:0} min";
                
                var hl = (now - dt).TotalHours;
                // For a past time earlier today hl is always under 24, so this is the last branch
                // taken for past entries.
                if (hl > 0 && hl < 24)
                    return $"{hl:0} h";
                
                // Reached only when dt is not earlier than now (ml not above 0); this format uses
                // the current culture and a 12-hour clock.
                return dt.ToString("hh:mm");
            }

            if (dt.IsSameWeek(now))
                return dt.ToString("dddd", CultureInfo);

            if (dt.Year == now.Year)
                return dt.ToString("ddd d MMM", CultureInfo);

            return dt.ToString("ddd d MMM yy", CultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Compact French date for lists: time of day for today, short weekday this week, day/month
    /// this year, otherwise day/month/year.
    /// </summary>
    public class DateConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var now = DateTime.Now.Date;
            var dt = date.Value;
            // now is already a midnight date here, so comparing dt.Date to it is enough.
            if (dt.Date == now)
                return dt.ToString("HH:mm", CultureInfo);

            if (dt.IsSameWeek(now))
                return dt.ToString("ddd", CultureInfo);

            if (dt.Year == now.Year)
                return dt.ToString("dd/MM", CultureInfo);

            return dt.ToString("dd/MM/yy", CultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class DateFormatUpperConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            // The binding's ConverterParameter, when a string, is used as the format; otherwise
            // "dd/MM/yy" applies.
            var details = parameter as string;
            var dt = date.Value;
            // The culture comes from CultureInfoExtension.DateTimeUpperCase rather than a fixed
            // "FR-fr" instance.
            return dt.ToString(details ?? "dd/MM/yy", CultureInfoExtension.DateTimeUpperCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class DateFormatConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");
        /// <summary>
        /// Same as DateFormatUpperConverter, but formats with the fixed "FR-fr" culture.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var details = parameter as string;
            var dt = date.Value;
            return dt.ToString(details ?? "dd/MM/yy", CultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LongDateConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");

        /// <summary>
        /// Full French weekday with day, month and 24-hour time; the year is added only when it is
        /// not the current year.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var now = DateTime.Now.Date;
            var dt = date.Value;
            if (dt.Year == now.Year)
                return dt.ToString("dddd d MMM HH:mm", CultureInfo);
            return dt.ToString("dddd d MMM yyyy HH:mm", CultureInfo);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LongDateUpperConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");
        /// <summary>
        /// Abbreviated weekday with full month name, formatted with
        /// CultureInfoExtension.DateTimeUpperCase; the year appears only for other years.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var now = DateTime.Now.Date;
            var dt = date.Value;
            if (dt.Year == now.Year)
                return dt.ToString("ddd d MMMM", CultureInfoExtension.DateTimeUpperCase);
            return dt.ToString("ddd d MMMM yyyy", CultureInfoExtension.DateTimeUpperCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LongFullDateUpperConverter : IValueConverter
    {
        private static readonly CultureInfo CultureInfo = new ("FR-fr");
        /// <summary>
        /// Like LongDateUpperConverter but with the full weekday name ("dddd").
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = value as DateTime?;
            if (!date.HasValue)
                return string.Empty;

            var now = DateTime.Now.Date;
            var dt = date.Value;
            if (dt.Year == now.Year)
                return dt.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);
            return dt.ToString("dddd d MMMM yyyy", CultureInfoExtension.DateTimeUpperCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class PhoneNumberTypeConverter : DictionaryConverters<PhoneNumberType>
    {
        /// <summary>
        /// Only sets the inherited DisplayValues and DefaultValue; this class adds no conversion
        /// code of its own.
        /// </summary>
        public PhoneNumberTypeConverter()
        {
            DisplayValues = Dictionaries.PhoneNumberTypeDescription;
            DefaultValue = "type inconnu";
        }
    }
    
    public class AppointmentStatusConverter : DictionaryConverters<AppointmentStatus>
    {
        /// <summary>
        /// Same pattern as PhoneNumberTypeConverter, with the status titles and "inconnu" as the
        /// default text.
        /// </summary>
        public AppointmentStatusConverter()
        {
            DisplayValues = Dictionaries.AppointmentStatusTitle;
            DefaultValue = "inconnu";
        }
    }
    
    /// <summary>
    /// Formats a duration in minutes as hours and zero-padded minutes.
    /// </summary>
    public class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int duration;
            if (value is int i)
            {
                duration = i;
            }
            else
            {
                // A non-int value, null included, gives null so the bound text stays empty.
                return null;
            }

            // A zero duration also gives null rather than "0:00".
            if (duration == 0)
            {
                return null;
            }

            // E.g. 135 minutes gives hours = 2 and min = 15, shown as "2:15"; 45 gives "0:45".
            int hours = duration / 60;
            int min = duration % 60;
            return $"{hours}:{min:00}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// True when there is nothing to show, so an "empty" placeholder becomes visible.
    /// </summary>
    public class EmptyListToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only reference-type collections match IEnumerable<object> through covariance; a list
            // of ints, null or a non-collection falls through and counts as empty.
            if (value is IEnumerable<object> list)
                return !list.Any();
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// Inverse of EmptyListToVisibleConverter: true only for a reference-type collection with at
    /// least one item.
    /// </summary>
    public class EmptyListToCollapseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<object> list)
                return list.Any();
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    
    public class EnumToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source yields null rather than Binding.DoNothing, so the target is cleared.
            if (value == null)
                return null;

            // Uses the enum's description when GetEnumDescription returns one, otherwise the
            // member name.
            if (value is Enum e)
                return e.GetEnumDescription() ?? e.ToString();

            // Any non-enum value leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Unwrapping Nullable<T> lets a bound nullable enum property be filled as well.
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (!type.IsEnum)
            {
                return Binding.DoNothing;
            }
                
            // Displayed text is matched back to the enum member whose description or name equals
            // it.
            var description = value as string ?? value.ToString();
            // Public static fields of an enum type are exactly its members, in declaration order;
            // the first match wins.
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (Attribute.GetCustomAttribute(field, typeof(Calnotia.Billing.Helpers.EnumDescriptionAttribute)) is Calnotia.Billing.Helpers.EnumDescriptionAttribute enumDescription)
                {
                    // Description matching is case-sensitive under the current culture and is
                    // checked before the member name for each field.
                    if (enumDescription.Description != null &&
                        string.Equals(enumDescription.Description, description, StringComparison.CurrentCulture))
                    {
                        return Enum.Parse(type, field.Name);
                    }
                }

                // A member without a matching description can still be chosen by typing its exact
                // name.
                if (string.Equals(field.Name, description, StringComparison.CurrentCulture))
                {
                    return Enum.Parse(type, field.Name!);
                }
            }

            // Text matching no member leaves the source property unchanged.
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// Builds a margin whose top is half the bound height, with an optional uniform extra from the
    /// parameter on the other sides.
    /// </summary>
    public class HeightToHalfTopThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double additionnalThickness = 0;
            if (parameter is string s)
            {
                // The parameter is parsed with the current culture; a failed parse leaves
                // additionnalThickness at 0.
                double.TryParse(s, out additionnalThickness);
            }

            if (value is double thickness)
            {
                // -1 acts as a marker: the result is a uniform margin of the parameter value, with
                // no half-height top.
                if (thickness.Equals(-1))
                    return new Thickness(additionnalThickness);
                // E.g. value 40 and parameter "8" give left 8, top 20, right 8, bottom 8; the
                // parameter is not added to the top.
                return new Thickness(additionnalThickness, thickness / 2, additionnalThickness, additionnalThickness);
            }

            // Any non-double value, null included, throws instead of returning a default margin.
            throw new NotSupportedException("value must be a " +
                                            "height value in double type.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
