using System;

namespace LannoTix.Core.Helpers.Billing;

/// <summary>
/// Field-level metadata, put on the mapped properties. Position is set by the constructors, and the
/// other properties by named arguments.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal class DataMappingAttribute: Attribute
{
    public DataMappingAttribute()
    {
    }

    public DataMappingAttribute(int position)
    {
        Position = position;
    }

    /// <summary>
    /// Occurrence defaults to Undefined when it is omitted.
    /// </summary>
    public DataMappingAttribute(int position, short groupId, DataOccurrence occurrence = DataOccurrence.Undefined)
    {
        Position = position;
        GroupId = groupId;
        Occurrence = occurrence;
    }

    public int          Position       { get; set; }
    public DataType     DataType       { get; set; }
    public bool         IsEnumByName   { get; set; }
    public string       DateTimeFormat { get; set; }
    public short        GroupId        { get; set; }
    public int          Length         { get; set; }
    public DataOccurrence Occurrence   { get; set; }
}
