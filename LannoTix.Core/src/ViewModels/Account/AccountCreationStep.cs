/*
 * Account creation stages Step1 (0) through Error (6), in declaration order.
 */
namespace LannoTix.Core.ViewModels.Account;

public enum AccountCreationStep
{
    Step1,
    Step2,
    Step3,
    Summary,
    Sending,
    Success,
    Error
}
