/*
 * Prescriber practice mode with display labels; B carries the value 7.
 */
using Calnotia.Billing.Helpers;

namespace Calnotia.Billing.Models.Enums;

public enum CodeExercice
{
    [EnumDescription("Libéral")] L,
    [EnumDescription("Salarié")] S,
    [EnumDescription("Bénévole")] B = 7
}
