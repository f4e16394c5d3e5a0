/*
 * Card kinds numbered 0 (None) to 3 (Vitale) in declaration order; None and Undefined are separate
 * values.
 */
namespace LannoTix.Core.Models.Billing.USB;

internal enum CardType
{
    None,
    Undefined,
    CPS,
    Vitale,
}
