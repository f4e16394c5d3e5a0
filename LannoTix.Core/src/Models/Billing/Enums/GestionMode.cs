using Calnotia.Billing.Helpers;

namespace LannoTix.Core.Models.Billing.Enums
{
	/// <summary>
	/// Unique and Separee match the gestion modes named in their comments.
	/// </summary>
	enum GestionMode
	{
		// Non déterminéé
		[EnumDescriptionAttribute("Non déterminée")] None,

		// Données de gestion unique (FSV 21)
		[EnumDescriptionAttribute("Données en gestion unique")] Unique,

		// Données de gestion séparée (FSV 18)
		[EnumDescriptionAttribute("Données en gestion séparée")] Separee
	}
}
