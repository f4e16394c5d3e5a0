/*
 * Colour theme for one SlotColor: a name, plus a colour and a text colour for each appointment
 * state, and an Available colour. Only the to-be-cancelled pair is settable.
 */
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Models
{
	public interface IThemeColorModel
	{
		SlotColor SlotColor { get; }
		string Name { get; }
		string Confirmed { get; }
		string ConfirmedText { get; }
		string ToBeConfirmed { get; }
		string ToBeConfirmedText { get; }
		string ToBeCancelled { get; set; }
		string ToBeCancelledText { get; set; }
		string Cancelled { get; }
		string CancelledText { get; }
		string Available { get; }
	}
}
