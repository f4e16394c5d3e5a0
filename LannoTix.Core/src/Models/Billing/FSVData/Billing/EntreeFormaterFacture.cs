/*
 * Collects the input for formatting an invoice, with one property per invoice block. Each property
 * carries a DataMapping index, a four-digit block number and a DataOccurrence of Compulsory,
 * Optional or Undefined. The three-argument constructor fills the IdentificationPS,
 * IdentificationBeneficiaire and OrganismeAmo blocks from practitioner and card data. Every other
 * block, including the compulsory IdentificationFacture, CadreRemboursement,
 * IdentificationPieceJustificativeAmo and TotalFacture, stays null until a caller assigns it.
 */
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;

namespace LannoTix.Core.Models.Billing.FSVData.Billing;

internal class EntreeFormaterFacture
{
    /// <summary>
    /// Leaves every block null, for callers that set each property themselves.
    /// </summary>
    public EntreeFormaterFacture()
    {
    }
    
    /// <summary>
    /// Each target-typed new builds a block from its sources: IdentificationPS from infoPs alone,
    /// IdentificationBeneficiaire from the insured data and the beneficiary together, and
    /// OrganismeAmo from the insured data only, so donneesAssure feeds two blocks.
    /// </summary>
    public EntreeFormaterFacture(InfoPS infoPs, VitaleDonneesAssure donneesAssure, VitaleBeneficiaire beneficiaire)
    {
        IdentificationPS = new(infoPs);
        IdentificationBeneficiaire = new(donneesAssure, beneficiaire);
        OrganismeAmo = new(donneesAssure);
    }
    
    /// <summary>
    /// The first argument is the index, which runs from 0 to 24 in this class with 9, 10 and 11
    /// unused. The second is the block number, which rises from 1110 to 1910 in declaration order.
    /// </summary>
    [DataMapping(0, 1110, DataOccurrence.Compulsory)]
    public IdentificationFacture IdentificationFacture { get; set; }
    
    [DataMapping(1, 1120, DataOccurrence.Compulsory)] 
    public IdentificationPS IdentificationPS { get; set; }
    
    [DataMapping(2, 1130, DataOccurrence.Compulsory)] 
    public IdentificationBeneficiaire IdentificationBeneficiaire { get; set; }
    
    [DataMapping(3, 1140, DataOccurrence.Optional)]
    public IdentificationStructure IdentificationStructure { get; set; }
    
    [DataMapping(4, 1150, DataOccurrence.Optional)]
    public IdentificationRemplacant IdentificationRemplacant { get; set; }
    
    [DataMapping(5, 1151, DataOccurrence.Optional)]
    public IdentificationRppsRemplacant IdentificationRppsRemplacant { get; set; }
    
    [DataMapping(6, 1160, DataOccurrence.Optional)]
    public IdentificationIndividu IdentificationIndividu { get; set; }
    
    [DataMapping(7, 1170, DataOccurrence.Optional)]
    public ListeOppositionCarteVitale ListeOppositionCarteVitale { get; set; }
    
    [DataMapping(8, 1211, DataOccurrence.Undefined)]
    public PrescriptionPS PrescriptionPS { get; set; }
    
    [DataMapping(12, 1230, DataOccurrence.Optional)] 
    public OriginePrescription OriginePrescription { get; set; }
    
    [DataMapping(13, 1310, DataOccurrence.Undefined)]
    public OrganismeAmo OrganismeAmo { get; set; }

    [DataMapping(14, 1321, DataOccurrence.Optional)] 
    public OrganismeComplementaire OrganismeComplementaire { get; set; }
    
    [DataMapping(15, 1330, DataOccurrence.Optional)] 
    public DonneesComplementaireAdditionnelle DonneesComplementaireAdditionnelle { get; set; }
    
    [DataMapping(16, 1410, DataOccurrence.Compulsory)] 
    public CadreRemboursement CadreRemboursement { get; set; }
    
    [DataMapping(17, 1420, DataOccurrence.Compulsory)] 
    public IdentificationPieceJustificativeAmo IdentificationPieceJustificativeAmo { get; set; }
    
    [DataMapping(18, 1440, DataOccurrence.Optional)] 
    public ForcageNiveauFacture ForcageNiveauFacture { get; set; }
    
    [DataMapping(19, 1450, DataOccurrence.Optional)] 
    public ModuleTarificationComplementaire ModuleTarificationComplementaire { get; set; }
    
    [DataMapping(20, 1511, DataOccurrence.Undefined)]
    public NatureAssurance NatureAssurance { get; set; }
    
    [DataMapping(21, 1514, DataOccurrence.Undefined)]
    public NatureAssurancePrevention NatureAssurancePrevention { get; set; }
    
    [DataMapping(22, 1515, DataOccurrence.Undefined)]
    public NatureAssuranceSoinsMedicauxGratuits NatureAssuranceSoinsMedicauxGratuits { get; set; }
    
    /// <summary>
    /// This is the only list-valued block, so several FacturePrestation entries sit under a single
    /// index. Its occurrence is Undefined.
    /// </summary>
    [DataMapping(23, 1610, DataOccurrence.Undefined)] 
    public List<FacturePrestation> Prestations { get; set; }
    
    [DataMapping(24, 1910, DataOccurrence.Compulsory)] 
    public TotalFacture TotalFacture { get; set; }
}
