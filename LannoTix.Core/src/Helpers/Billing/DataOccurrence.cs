/*
 * States whether a billing data item is compulsory or optional; Undefined is the zero default.
 */
namespace LannoTix.Core.Helpers.Billing;

public enum DataOccurrence
{
	Undefined,
	Compulsory,
	Optional,
}
