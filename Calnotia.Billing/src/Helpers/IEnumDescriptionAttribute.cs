/*
 * Attribute placed on enum members to give a display label, a hidden flag and a sort priority.
 * BillingEnumExtensions later writes Value, ValueInt and ValueObj onto the same instance, and the
 * interface exposes them read-only.
 */
using System;

namespace Calnotia.Billing.Helpers;

public class EnumDescriptionAttribute : Attribute, IEnumDescriptionAttribute
{
    public string Description { get; set; }
    public bool IsHidden { get; set; }
    public int Priority { get; set; }
    public string Value { get; set; }
    public int ValueInt { get; set; }
    public object ValueObj { get; set; }

    public EnumDescriptionAttribute()
    {
    }

    public EnumDescriptionAttribute(string description, bool isHidden = false, int priority = 0)
    {
        Description = description;
        IsHidden = isHidden;
        Priority = priority;
    }
}

public interface IEnumDescriptionAttribute
{
    string Description { get; }
    bool IsHidden { get; }
    int Priority { get; }
    string Value { get; }
    int ValueInt { get; }
    object ValueObj { get; }
}
