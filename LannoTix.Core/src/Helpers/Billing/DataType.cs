/*
 * Marks billing data as Parsed or Binary; Parsed is the zero default value.
 */
namespace LannoTix.Core.Helpers.Billing;

public enum DataType
{
	Parsed,
	Binary,
}
