/*
 * Sync status filters: All 0, New 1, Updated 2.
 */
namespace LannoTix.Core.Models.Enums;

public enum SyncStatusFilterEnum
{
    All,
    New,
    Updated
}
