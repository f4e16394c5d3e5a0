/*
 * Horizontal button placement; Left is 0, the default.
 */
namespace LannoTix.Core.Models.Enums;

public enum ButtonPosition
{
    Left,
    Center,
    Right
}
