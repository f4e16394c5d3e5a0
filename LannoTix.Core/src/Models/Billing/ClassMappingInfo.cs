/*
 * Pairs a class's group-bundle flag with its ordered property mappings.
 */
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing;

internal class ClassMappingInfo
{
	public bool IsGroupBundle { get; set; }
	public IReadOnlyList<PropertyMappingInfo> PropertyMappings { get; set; }
}
