/*
 * Specific C2S situations of a beneficiary, each with a French display text given by
 * EnumDescriptionAttribute.
 */
using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.Enums
{
	/// <summary>
	/// The members are numbered implicitly from 0 to 4. The two-digit codes in their comments, such
	/// as 10 or 30, are therefore not the underlying values and need their own mapping.
	/// </summary>
	public enum SituationSpecifiqueC2S
	{
		// Pas de situation spécifique (Valeur 00)
		[EnumDescriptionAttribute("Aucune")] None,

		// C2S GERE_PAR_AMO (Valeur 01)
		[EnumDescriptionAttribute("Complémentaire santé solidaire gérée par le régime obligatoire")]
		C2SGereParAMO,

		// C2S GERE_PAR_AMC_DIRECT (Valeur 10)
		[EnumDescriptionAttribute("Complémentaire santé solidaire - transmission directe possible")]
		C2SGereParAMCDirect,

		//C2S GERE_PAR_AMC_ATTESTATION_COMPLEMENTAIRE_DIRECT (Valeur 11)
		[EnumDescriptionAttribute("Complémentaire santé solidaire - éventuelle attestation complémentaire pour transmission directe")]
		C2SGereParAMCAttestationComplementaireDirect,

		//C2S GERE_PAR_AMC_GESTION_UNIQUE (Valeur 30)
		[EnumDescriptionAttribute("Complémentaire santé solidaire gérée par un organisme en gestion unique")]
		C2SGereParAMCGestionUnique,
	}
}
