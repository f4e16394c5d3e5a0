/*
 * Sex choices; None is 0, so an unset value reads as None.
 */
namespace LannoTix.Core.Models.Local;

public enum SexOption
{
    None,
    Male,
    Female
}
