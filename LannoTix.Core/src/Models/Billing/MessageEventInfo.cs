/*
 * Wraps one Message string for passing as event data.
 */
namespace LannoTix.Core.Models.Billing;

internal class MessageEventInfo
{
	public string Message { get; set; }
}
