/*
 * Declares a public type with no members.
 */
namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    public class MechanismInfo
    {
    }
}
