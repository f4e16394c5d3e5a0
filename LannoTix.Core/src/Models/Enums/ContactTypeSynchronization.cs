/*
 * Contact type sync scope: All (0) or OnlyActive (1); All is the default.
 */
namespace LannoTix.Core.Models.Enums;

public enum ContactTypeSynchronization
{
    All,
    OnlyActive
}
