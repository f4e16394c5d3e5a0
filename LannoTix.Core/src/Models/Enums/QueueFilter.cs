/*
 * Queue sort orders in pairs, Creation, Confirmation and Alpha, each followed by its opposite
 * direction.
 */
namespace LannoTix.Core.Models.Enums;

public enum QueueFilter
{
    Creation,
    CreationAsc,
    Confirmation,
    ConfirmationdAsc,
    Alpha,
    AlphaDesc
}
