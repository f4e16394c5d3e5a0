/*
 * Two-byte version pair, major then minor, embedded inline in the slot and token records.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki.Internal;

internal struct CK_VERSION
{
    internal byte major;
    internal byte minor;
}
