/*
 * Turns enum values into description strings and into picker item lists for selection controls.
 * Each list builder asks BillingEnumExtensions for a dictionary of description attributes keyed by
 * int. One of three private converters then projects each entry's ValueObj, Description and
 * Priority into a PickerItem, PickerItem<T> or NullablePickerItem<T>. The resulting lists keep the
 * order in which the dictionary enumerates its entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mobile.Core.Models;
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Reads the EnumDescriptionAttribute on the field named after the value. Returns null when
        /// the value has no named member (for example an undefined number or a combination of
        /// flags), when no field is found, or when the field lacks the attribute.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            Type t = value.GetType();
            var r = Enum.GetName(t, value);
            if (r == null)
                return null;

            FieldInfo finfo = t.GetField(r);
            if (finfo == null)
                return null;

            if (Attribute.GetCustomAttribute(finfo, typeof(EnumDescriptionAttribute)) is EnumDescriptionAttribute attr)
                return attr.Description;

            return null;
        }

        /// <summary>
        /// Lists every member of T as nullable items; emptyName is handed to the helper unchanged.
        /// </summary>
        public static List<NullablePickerItem<T>> ToListPickerWithNullable<T>(string emptyName = null) where T : struct, Enum
        {
            var list = BillingEnumExtensions.GetDescriptionAttributesNullable<T>(emptyName);
            List<NullablePickerItem<T>> pickers = ToNullablePickerList<T>(list);

            return pickers;
        }

        public static List<PickerItem<T>> ToListPicker<T>() where T : struct, Enum
        {
            var list = BillingEnumExtensions.GetDescriptionAttributes<T>(false, false);
            List<PickerItem<T>> pickers = ToPickerList<T>(list);

            return pickers;
        }

        /// <summary>
        /// Same projection as ToListPickerWithNullable, but the helper also receives the current
        /// value.
        /// </summary>
        public static List<NullablePickerItem<T>> ToListNullablePicker<T>(this T? value, string emptyName = null) where T : struct, Enum
        {
            var list = BillingEnumExtensions.GetDescriptionAttributes(value, emptyName);
            List<NullablePickerItem<T>> pickers = ToNullablePickerList<T>(list);

            return pickers;
        }

        /// <summary>
        /// Produces untyped PickerItem entries whose Key is the raw ValueObj, whereas ToListPicker
        /// casts it to T.
        /// </summary>
        public static List<PickerItem> ToListPickerItems<T>(this T value) where T : struct, Enum
        {
            var list = BillingEnumExtensions.GetDescriptionAttributes(value, false, false);
            List<PickerItem> pickers = ToPickerItemList<T>(list);

            return pickers;
        }

        public static List<PickerItem<T>> ToListPicker<T>(this T value) where T : struct, Enum
        {
            var list = BillingEnumExtensions.GetDescriptionAttributes(value, false, false);
            List<PickerItem<T>> pickers = ToPickerList<T>(list);

            return pickers;
        }

        private static List<PickerItem> ToPickerItemList<T>(IReadOnlyDictionary<int, IEnumDescriptionAttribute> filteredList) where T : struct, Enum
        {
            return filteredList.Select(x => new
            {
                x.Value.ValueObj,
                x.Value.Description,
                PriorityInfo = x.Value.Priority
            })
                .Select(x => new PickerItem
                {
                    Key = x.ValueObj,
                    DisplayValue = x.Description,
                    Priority = x.PriorityInfo
                }).ToList();
        }

        /// <summary>
        /// Casting ValueObj to T? turns a null ValueObj into a null item value rather than failing.
        /// </summary>
        private static List<NullablePickerItem<T>> ToNullablePickerList<T>(IReadOnlyDictionary<int, IEnumDescriptionAttribute> filteredList) where T : struct, Enum
        {
            return filteredList.Select(x => new
            {
                x.Value.ValueObj,
                x.Value.Description,
                PriorityInfo = x.Value.Priority
            })
                .Select(x => new NullablePickerItem<T>((T?)x.ValueObj, x.Description)
                {
                    Priority = x.PriorityInfo
                }).ToList();
        }

        /// <summary>
        /// ValueObj is unboxed to a non-nullable T, so an entry whose ValueObj is null throws here.
        /// </summary>
        private static List<PickerItem<T>> ToPickerList<T>(IReadOnlyDictionary<int, IEnumDescriptionAttribute> filteredList) where T : struct, Enum
        {
            return filteredList.Select(x => new
            {
                x.Value.ValueObj,
                x.Value.Description,
                PriorityInfo = x.Value.Priority
            })
                .Select(x => new PickerItem<T>((T)x.ValueObj, x.Description)
                {
                    Priority = x.PriorityInfo
                }).ToList();
        }
    }
}
