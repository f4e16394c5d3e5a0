/*
 * Enumerates nomenclature kinds; So comes first, so it is the default value 0.
 */
namespace Calnotia.Billing.Models.Enums
{
    public enum NomenclatureType
    {
        So,
        CCAM,
        FraisPh,
        Lpp,
        Nabm,
        Ngap
    }
}
