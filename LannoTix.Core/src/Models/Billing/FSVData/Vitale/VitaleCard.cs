/*
 * Groups a Vitale card's insured, AMO family, AT and beneficiary data groups; SelectedBeneficiaire
 * has no DataMapping and is assigned later, for example by CardReaderInfo.SetBeneficiaire.
 */
using LannoTix.Core.Helpers.Billing;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleCard
{
	[DataMapping(GroupId = 101)]
	public VitaleDonneesAssure DonneesAssure { get; set; }

	[DataMapping(GroupId = 102)]
	public VitaleServiceAMOFamille ServiceAmoFamille { get; set; }

	[DataMapping(GroupId = 103)]
	public VitaleDonneesAT DonneesAt { get; set; }

	[DataMapping(GroupId = 104)]
	public List<VitaleBeneficiaire> Beneficiaires { get; set; }

	public VitaleBeneficiaire SelectedBeneficiaire { get; set; }
}
