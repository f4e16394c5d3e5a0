/*
 * Prior-agreement answer codes with explicit values 0, 4, 5 and 9. Other numbers have no named
 * member.
 */
namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	enum CodeAccordEntentePrealable
	{
		PasDeRéponseDeLaCaisseDansLeDélaiRéglementaire = 0,
		RéponseFavorable = 4,
		NotionDUrgence = 5,
		ActeNonSoumisAAccordPréalable =9
	}
}
