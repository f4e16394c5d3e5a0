/*
 * User time zones; FranceEurope is 0, the default value.
 */
namespace LannoTix.Core.Models.Enums;

public enum UserTimeZone
{
    FranceEurope,
    Reunion,
    GuadeloupeMartinique,
    Guyane
}
