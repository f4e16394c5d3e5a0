using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Adri;
using Calnotia.Billing.Models.Beneficiary;
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.TLSi;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Services.Billing;
using LannoTix.Core.ViewModels.Billing;
using Xunit;

namespace Billing.Tests;

[Collection("Cartes")]
public class BillingTests(Cartes cartes)
{
    private InfoPS LireCps()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);
        var lecteur = cartes.Lecteur(cartes.LecteurCps);
        Assert.True(cartes.Vitale.TryReadPSCard(Cartes.Pin, lecteur.DeviceName, out var infoPS), cartes.Vitale.LastMessage);
        lecteur.SetInfoPS(Cartes.Pin, infoPS);
        infoPS.SelectedSituationPS = infoPS.SituationsPS.Single();
        return infoPS;
    }

    private VitaleCard LireVitale()
    {
        LireCps();
        cartes.Inserer(Cartes.LecteurVitale, Cartes.CarteVitale);
        Assert.Equal(CardType.Vitale, cartes.Lecteur(Cartes.LecteurVitale).CardType);
        Assert.True(cartes.Vitale.TryReadVitaleCard(Cartes.Pin, new DateTime(2026, 3, 2), out var carte), cartes.Vitale.LastMessage);
        return carte;
    }

    [Fact]
    public void LaCpsLueAvecLeBonCodeDonneLePorteurEtSaSituation()
    {
        var infoPS = LireCps();

        Assert.Equal("MARTIN", infoPS.TitulairePS.NomPS);
        Assert.Equal(TypeIdentificationNationale.Rpps, infoPS.TitulairePS.TypeIdentificationNationale);
        Assert.Equal(CategorieCarte.T, infoPS.TitulairePS.CategorieCarte);
        var situation = infoPS.SituationsPS.Single();
        Assert.Equal(1, situation.SituationFacturation);
        Assert.Equal("751234567", situation.IdentificationFacturation);
        Assert.Equal(CodeSpecialite.MasseurKinésithérapeute, situation.CodeSpecialite);
        Assert.Equal(CardType.CPS, cartes.Lecteur(cartes.LecteurCps).CardType);
    }

    [Fact]
    public void UnMauvaisCodePorteurEstRefuseParLaBibliotheque()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);

        Assert.False(cartes.Vitale.TryReadPSCard("9999", cartes.LecteurCps, out var infoPS));
        Assert.Null(infoPS);
        Assert.Equal(0xF005, cartes.Vitale.ErrorCode.Code);
    }

    [Fact]
    public void SansCarteLaLectureEchoueEtLeMoniteurVoitLeRetrait()
    {
        cartes.Inserer(Cartes.LecteurVitale, Cartes.CarteVitale);
        cartes.Retirer(Cartes.LecteurVitale);

        Assert.Equal(CardType.None, cartes.Lecteur(Cartes.LecteurVitale).CardType);
        Assert.False(cartes.Vitale.IsVitaleCard(Cartes.LecteurVitale));
        Assert.Equal(0xF003, cartes.Vitale.ErrorCode.Code);
    }

    [Fact]
    public void LaCarteVitaleLueDonneSesBeneficiaires()
    {
        var carte = LireVitale();

        Assert.Equal(TypeCarteVitale.D, carte.DonneesAssure.TypeCarteVitale);
        Assert.Equal("1850575123456", carte.DonneesAssure.NumeroNationalImmatriculation);
        Assert.Equal(751, carte.DonneesAssure.CaisseGestionnaire);
        Assert.Equal(["Pierre", "Léa"], carte.Beneficiaires.Select(x => x.Identite.Prenom));
        Assert.Equal("75500017", carte.Beneficiaires[0].Mutuelle.IdentificationMutuelle);
        Assert.Equal("202612310000", carte.Beneficiaires[0].PeriodesDroitMutuelle.Single().DateFinDroitMutuelle);
        Assert.Null(carte.Beneficiaires[1].Mutuelle);
        var enfant = carte.Beneficiaires[1];
        Assert.Equal("Enfant", enfant.Identite.Qualite.ToString());
        Assert.Equal("201503020000", enfant.Identite.DateNaissance);
        Assert.Equal("202812310000", enfant.PeriodesDroitAmo.Single().DateFinAmo);
        Assert.Equal(100, enfant.PeriodesCodeCouverture.Single().CodeSituation);
        Assert.True(cartes.Vitale.GetVitaleSerialNumber(Cartes.LecteurVitale, out var serie));
        Assert.Equal("00112233", serie);
    }

    private static EntreeFormaterFacture Facture(InfoPS infoPS, VitaleCard carte, int montantFacture)
    {
        // As BillingHelper builds it: one "RAM" act, coefficient 7,52 at 2,15 €, 60 % AMO.
        var beneficiaire = carte.Beneficiaires[0];
        var detail = new PrestationDetail
        {
            NumeroPrestation = 1, DateExecution = "202603020000", CodePrestation = "RAM",
            CodeComplementPrestation = CodeComplementPrestation.N,
            MontantHonoraires = 1617, Coefficient = 752, Quantite = 1, Denombrement = 1, PrixUnitaire = 215,
            BaseRemboursement = 1617, TauxApplicablePrestation = 60, MontantRemboursableAmo = 970,
        };
        return new EntreeFormaterFacture(infoPS, carte.DonneesAssure, beneficiaire)
        {
            PrescriptionPS = new PrescriptionPS(null, infoPS) { DatePrescriptionPS = "202602010000" },
            IdentificationFacture = new IdentificationFacture { NumeroFacture = "001000001", DateElaborationFacture = "202603020000" },
            CadreRemboursement = new CadreRemboursement { CadreRemboursementEnum = CadreRemboursementEnum.PasDeTiersPayant },
            IdentificationPieceJustificativeAmo = new IdentificationPieceJustificativeAmo { NaturePieceJusticiative = NaturePieceJustificative.CarteVitale },
            NatureAssurance = new NatureAssurance(NatureAssuranceType.AmoOuAmcSansTiersPayant),
            Prestations = [new FacturePrestation { PrestationDetail = detail }],
            TotalFacture = new TotalFacture { NombrePrestations = 1, TotalMontantsFactures = montantFacture, TotaleRemboursableAmo = 970 },
        };
    }

    [Fact]
    public void LaFactureFormateeRendLaFseCalculeeDesGroupesEnvoyes()
    {
        var carte = LireVitale();
        var infoPS = cartes.Lecteur(cartes.LecteurCps).InfoPS;

        Assert.True(cartes.Vitale.TryFormatFacture(Facture(infoPS, carte, 1617), out var sortie), cartes.Vitale.LastMessage);

        Assert.Equal("001000001;1850575123456;202603020000;1;1617;970", sortie.Fse.CrlFse);
    }

    [Fact]
    public void UnTotalIncoherentEstRefuseEtDesigneSonChamp()
    {
        var carte = LireVitale();
        var infoPS = cartes.Lecteur(cartes.LecteurCps).InfoPS;

        Assert.False(cartes.Vitale.TryFormatFacture(Facture(infoPS, carte, 1600), out _));

        Assert.InRange(cartes.Vitale.ErrorCode.Code, 0xC300, 0xCFFF);
        Assert.Equal("LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn.TotalFacture.TotalMontantsFactures", cartes.Vitale.ErrorCode.Details);
    }

    [Fact]
    public void LaFactureEstEcriteEnGroupesFsvDansLOrdreDesPositions()
    {
        var carte = LireVitale();
        var infoPS = cartes.Lecteur(cartes.LecteurCps).InfoPS;

        var zone = FSVConverter.Serialize(Facture(infoPS, carte, 1617), out var groupes);
        var relus = System.Runtime.InteropServices.GCHandle.Alloc(zone, System.Runtime.InteropServices.GCHandleType.Pinned);
        try
        {
            var ids = FSVConverter.ParseGroups(relus.AddrOfPinnedObject(), zone.Length).Select(x => (int)x.Id);
            Assert.Equal([1110, 1120, 1130, 1211, 1310, 1410, 1420, 1511, 1610, 1910], ids);
        }
        finally
        {
            relus.Free();
        }
        var total = groupes.Single(x => x.Id == 1910).DataTemp.Skip(3).ToArray().ToGroupClass<TotalFacture>();
        Assert.Equal(1617, total.TotalMontantsFactures);
    }

    [Fact]
    public async Task LesDroitsAdriSontDemandesAvecLaCpsEtAppliquesAuBeneficiaire()
    {
        var carte = LireVitale();
        var infoPS = cartes.Lecteur(cartes.LecteurCps).InfoPS;
        await using var serveur = await Serveur();

        var requete = new ADRiRequestInfo(carte.DonneesAssure, carte.Beneficiaires[1]);
        Assert.True(requete.IsValid());
        var adri = new AdriService();
        var reponse = await adri.Get(infoPS, requete);

        Assert.True(adri.IsSuccess, adri.ErrorMessage);
        Assert.Equal("Léa", reponse.Reponse.BeneficiaireDeSoins.Prenom);

        // Applied to the beneficiary read from the card, as ReadVitaleViewModel.GetAdriInfo does:
        // the service's rights (to 2027) replace the card's (to 2028).
        var beneficiaire = new BeneficiaireViewModel(carte, carte.Beneficiaires[1]);
        beneficiaire.Bs20InformationsDroitsAmo(new ADRiDroitsResponse(reponse));
        Assert.Equal("ADRi", beneficiaire.Medium.ToString());
        Assert.Equal(new DateTime(2027, 12, 31), beneficiaire.PeriodeDroitAmo.Single().DateFin);
        Assert.Equal("Enfant", beneficiaire.SituationAdministrativeAmo.CodeQualite.ToString());
    }

    [Fact]
    public async Task UnBeneficiaireInconnuDAdriRendLErreurDuService()
    {
        var carte = LireVitale();
        var infoPS = cartes.Lecteur(cartes.LecteurCps).InfoPS;
        await using var serveur = await Serveur();

        var requete = new ADRiRequestInfo(carte.DonneesAssure, carte.Beneficiaires[0]);
        Assert.True(requete.IsValid());
        var adri = new AdriService();
        var reponse = await adri.Get(infoPS, requete);

        Assert.Null(reponse);
        Assert.Contains("E1001", adri.ErrorMessage);
    }

    /// <summary>
    /// The ADRi stand-in over HTTPS on 127.0.0.1 with the fixture's trusted certificate, seeded with the child.
    /// </summary>
    private async Task<AdriServer> Serveur()
    {
        var serveur = await AdriServer.StartAsync(
        [
            new Beneficiaire("1850575123456", "12", "2015-03-02", 1, "DUPONT", "Léa", Nir: "2150575123456", Cle: "34", CodeQualite: "6",
                DroitsAmo: [new Periode("2025-01-01", "2027-12-31")]),
        ], cartes.CertificatAdri);
        Environment.SetEnvironmentVariable("ADRI_URL", serveur.Url);
        return serveur;
    }
}
