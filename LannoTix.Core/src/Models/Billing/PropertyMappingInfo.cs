/*
 * Pairs a reflected property with the DataMappingAttribute that describes its mapping.
 */
using LannoTix.Core.Helpers.Billing;
using System.Reflection;

namespace LannoTix.Core.Models.Billing;

internal class PropertyMappingInfo
{
    public PropertyInfo PropertyInfo { get; set; }
    public DataMappingAttribute DataMapping { get; set; }
}
