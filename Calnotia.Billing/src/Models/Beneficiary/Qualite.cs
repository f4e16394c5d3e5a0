/*
 * Beneficiary's relation to the insured, stored as fixed numeric codes; no member uses 7.
 */
namespace Calnotia.Billing.Models.Beneficiary;

internal enum Qualite
{
    Assuré = 0,
    AscendantDescendantCollatérauxAscendants = 1,
    Conjoint = 2,
    ConjointDivorcé = 3,
    Concubin = 4,
    ConjointSéparé = 5,
    Enfant = 6,
    ConjointVeuf = 8,
    AutreAyantDroit = 9
}
