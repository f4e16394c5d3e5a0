/*
 * Sort orders for patient debts, with each key followed by its descending variant; Date is 0, the
 * default.
 */
namespace LannoTix.Core.Models.Bridge;

public enum PatientDebtsOrder
{
    Date,
    DateDesc,
    Amount,
    AmountDesc,
    Session,
    SessionDesc
}
