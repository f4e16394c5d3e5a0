/*
 * List state contract: raises ItemsUpdated and reports loading state, item count, a trigger object
 * and its count, and whether more data remains.
 */
using static LannoTix.Core.Models.EventHandlers;
namespace LannoTix.Core.Interfaces;

public interface IUpdatableList{
    event ItemsUpdatedHandler ItemsUpdated;
    bool IsLoading { get; }
    int Count { get; }
    object Trigger { get; }
    int TriggerCount { get; }
    bool NoMoreData { get; }
}
