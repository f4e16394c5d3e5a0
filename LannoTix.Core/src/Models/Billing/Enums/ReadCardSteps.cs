/*
 * Card-reading stages None, ReadCPS and ReadVitale, internal to the assembly.
 */
namespace LannoTix.Core.Models.Billing.Enums
{
    enum ReadCardSteps
    {
        None,
        ReadCPS,
        ReadVitale
    }
}
