/*
 * Holds one beneficiary from a Vitale card, each part filled from the data group whose GroupId its
 * DataMapping names, and builds a printable name from the identity part.
 */
using LannoTix.Core.Helpers.Billing;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleBeneficiaire
{
	[DataMapping(GroupId = 104)]
	public VitaleIdentite Identite { get; set; }

	[DataMapping(GroupId = 105)]
	public List<VitalePeriodeDroitAmo> PeriodesDroitAmo { get; set; }

	[DataMapping(GroupId = 106)]
	public List<VitalePeriodeCodeCouverture> PeriodesCodeCouverture { get; set; }

	[DataMapping(GroupId = 107)]
	public VitaleDonneesMutuelle Mutuelle { get; set; }

	[DataMapping(GroupId = 108)]
	public List<VitalePeriodeDroitMutuelle> PeriodesDroitMutuelle { get; set; }

	[DataMapping(GroupId = 109)]
	public VitaleDonneesComplementaires Complémentaire { get; set; }

	[DataMapping(GroupId = 111)]
	public VitaleDonneesRufComplementaires RufComplémentaire { get; set; }

	/// <summary>
	/// Printable string to represent Beneficiaire
	/// </summary>
	public override string ToString() {
		if (Identite == null)
			return "Bénéficiaire inconnu";

		string print = Identite.NomUsuel;

		// The family name is added only when present and different from the usual name: usual
		// DUPONT, family MARTIN and first name Anne give "DUPONT MARTIN Anne", while equal names
		// give "DUPONT Anne".
		if (!string.IsNullOrEmpty(Identite.NomDeFamille) && Identite.NomUsuel != Identite.NomDeFamille)
			print += " " + Identite.NomDeFamille;

		return print + " " + Identite.Prenom;
	}

}
