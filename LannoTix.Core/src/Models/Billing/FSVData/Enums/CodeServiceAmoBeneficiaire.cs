using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
	/// <summary>
	/// Values jump from 3 to 10; each description attribute text must stay in step with its member.
	/// </summary>
	enum CodeServiceAmoBeneficiaire
	{ 
		/// <summary>
		/// Le bénéficiaire n'a pas de service AMO spécifique
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire n'a pas de service AMO spécifique")]
		PasDeServiceAMOSpécifique = 0,

		/// <summary>
		/// Le bénéficiaire a une CMU complémentaire gérée par une AMO
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire a une CMU complémentaire gérée par une AMO")]
		CMUComplémentaireGéréeParUneAMO = 1,
		/// <summary>
		/// Le bénéficiaire a une CMU complémentaire gérée par une AMC en convention
		/// ou en délégation avec une AMO
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire a une CMU complémentaire gérée par une AMC en convention ou en délégation avec une AMO")]
		CMUComplémentaireGéréeParUneAMCEnConventionOuEnDélégationAvecUneAMO = 2,

		/// <summary>
		/// Le bénéficiaire a une CMU complémentaire gérée par une AMC
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire a une CMU complémentaire gérée par une AMC")]
		CMUComplémentaireGéréeParUneAMC = 3,

		/// <summary>
		/// Le bénéficiaire est sortant de CMU complémentaire
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire est sortant de CMU complémentaire")]
		SortantDeCMUComplémentaire = 10,

		/// <summary>
		/// Le bénéficiaire bénéficie du dispositif ACS TP Social AMO
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire bénéficie du dispositif ACS TP Social AMO")]
		ACSTPSocialAMO = 11,

		/// <summary>
		/// Le bénéficiaire bénéficie du dispositif TPi ACS A
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire bénéficie du dispositif TPi ACS A")]
		TPiACSA = 12,

		/// <summary>
		/// Le bénéficiaire bénéficie du dispositif TPi ACS B
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire bénéficie du dispositif TPi ACS B")]
		TPiACSB = 13,

		/// <summary>
		/// Le bénéficiaire bénéficie du dispositif TPi ACS C
		/// </summary>
		[EnumDescriptionAttribute("Le bénéficiaire bénéficie du dispositif TPi ACS C")]
		TPiACSC = 14,
	}
}
