/*
 * Phone book sync modes; None is 0, the default value.
 */
namespace LannoTix.Core.Models.Enums;

public enum PhoneBookSynchronization
{
    None,
    Manual,
    Automatic,
}
