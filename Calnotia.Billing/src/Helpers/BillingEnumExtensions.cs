/*
 * Builds read-only dictionaries from an enum's EnumDescription attributes, keyed by each member's
 * integer value. The public entry points return a cached result when the key for the type and
 * options already exists. Otherwise they pass every enum value to the private builder, which fills
 * the value fields on the attributes, skips hidden ones and orders by descending Priority. Results
 * are kept for the life of the process in one thread-safe cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

namespace Calnotia.Billing.Helpers;

public static class BillingEnumExtensions
{
    private static readonly ConcurrentDictionary<string, IReadOnlyDictionary<int, IEnumDescriptionAttribute>> Cache = new();

    /// <summary>
    /// The value only selects T; its content is never read.
    /// </summary>
    public static IReadOnlyDictionary<int, IEnumDescriptionAttribute> GetDescriptionAttributes<T>(this T? value,
        string? emptyName = null)
        where T : struct, Enum
        => GetDescriptionAttributesNullable<T>(emptyName);

    public static IReadOnlyDictionary<int, IEnumDescriptionAttribute> GetDescriptionAttributes<T>(this T value,
        bool valueAsText = false, bool orderByName = false)
        where T : struct, Enum
        => GetDescriptionAttributes<T>(valueAsText, orderByName);

    public static IReadOnlyDictionary<int, IEnumDescriptionAttribute> GetDescriptionAttributesNullable<T>(
        string? emptyName = null)
        where T : struct, Enum
    {
        // The key holds only the type, so the emptyName label from the first call for a type is
        // returned on every later call, whatever emptyName they pass.
        var key = $"{typeof(T)}";
        if (Cache.TryGetValue(key, out var value))
        {
            return value;
        }

        // The placeholder gets ValueInt -1, matching ToInt on a null value, and Priority
        // int.MaxValue so it sorts ahead of every member.
        var attributes = new List<IEnumDescriptionAttribute>
        {
            new EnumDescriptionAttribute(emptyName ?? "(non défini)", false)
            {
                Priority = int.MaxValue,
                Value = "",
                ValueInt = -1
            }
        };
        var result = GetDescriptionAttributes<T>(false, attributes, (T[])Enum.GetValues(typeof(T)), false);
        // If another thread stored a result first, the update factory keeps that stored one, but
        // this call still returns its own result.
        Cache.AddOrUpdate(key, result, (_, val) => val);
        return result;
    }

    public static IReadOnlyDictionary<int, IEnumDescriptionAttribute> GetDescriptionAttributes<T>(
        bool valueAsText = false, bool orderByName = false)
        where T : struct, Enum
    {
        var key = $"{typeof(T)}-{valueAsText}-{orderByName}";
        if (Cache.TryGetValue(key, out var value))
        {
            return value;
        }

        var attributes = new List<IEnumDescriptionAttribute>();
        var result = GetDescriptionAttributes<T>(valueAsText, attributes, (T[])Enum.GetValues(typeof(T)), orderByName);
        Cache.AddOrUpdate(key, result, (_, val) => val);
        return result;
    }

    private static IReadOnlyDictionary<int, IEnumDescriptionAttribute> GetDescriptionAttributes<T>(bool valueAsText,
        List<IEnumDescriptionAttribute> attributes, T[] enumValues, bool orderByName)
        where T : struct, Enum
    {
        foreach (var value in enumValues)
        {
            var enumStr = value.ToString();
            var fi = typeof(T).GetField(enumStr);
            if (fi?.GetCustomAttributes(typeof(EnumDescriptionAttribute), false) is EnumDescriptionAttribute[]
                {
                    Length: > 0
                } attrs)
            {
                var attr = attrs[0];
                if (!attr.IsHidden)
                {
                    attributes.Add(attr);
                    attr.ValueInt = ToInt(value);
                    attr.Value = valueAsText ? enumStr : attr.ValueInt.ToString();
                    attr.ValueObj = value;
                }
            }
        }

        var r = attributes.OrderByDescending(x => x.Priority);
        if (orderByName)
        {
            r = r.ThenBy(x => x.Description);
        }

        // ToDictionary throws if two visible entries share a ValueInt.
        return r.ToDictionary(x => x.ValueInt, x => x);
    }

    public static int ToInt<T>(this T value) where T : struct, Enum => Convert.ToInt32(value);

    /// <summary>
    /// Null maps to -1, the same ValueInt as the placeholder in the nullable list.
    /// </summary>
    public static int ToInt<T>(this T? value) where T : struct, Enum => value == null ? -1 : Convert.ToInt32(value);
}
