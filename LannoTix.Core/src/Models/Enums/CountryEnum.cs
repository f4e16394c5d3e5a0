/*
 * Countries; values 6 to 10 are unused, so Canada is 11 and Luxembourg 12.
 */
namespace LannoTix.Core.Models.Enums;

public enum CountryEnum
{
    France,
    Swiss,
    Belgium,
    Tunisia,
    Algeria,
    Marocco,
    Canada = 11,
    Luxembourg,
}
