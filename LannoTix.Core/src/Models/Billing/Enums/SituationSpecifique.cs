using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.Enums
{
	/// <summary>
	/// Ordinals run 0 to 6 while the comments give other codes, so map explicitly.
	/// </summary>
	public enum SituationSpecifique
	{
		// Pas de situation spécifique (Valeur 00)
		[EnumDescriptionAttribute("Aucune")] None,

		// Le bénéficiaire est en C2S
		[EnumDescriptionAttribute("Bénéficiaire de la C2S")] C2S,

		//Bénéficiaire sortant de la C2S (Valeur 12)
		[EnumDescriptionAttribute("Bénéficiaire sortant de la C2S")] SortantC2S,

		//Bénéficiaire AME (Valeur 99)
		[EnumDescriptionAttribute("Bénéficiaire de l'AME")] AME,

		//Bénéficiaire migrant de passage (Valeur 98)
		[EnumDescriptionAttribute("Bénéficiaire migrant de passage")] MigrantDePassage,

		//Bénéficiaire AME "autre situation de migrant" (Valeur 97)
		[EnumDescriptionAttribute("Bénéficiaire \"autre situation de migrant\"")] AutreSituationDeMigrant,

		//Bénéficiaire victime d'attentat  (Valeur 94)
		[EnumDescriptionAttribute("Bénéficiaire Victime d'attentat")] VictimeAttentat,
	}
}
