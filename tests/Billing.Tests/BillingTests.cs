/*
 * Drives the app's billing pages and the SESAM-Vitale service against the shared Cartes fixture:
 * reading the CPS with its PIN, reading Vitale cards into beneficiaries matched to patient files,
 * formatting and serializing an invoice, and asking ADRi for rights. LireVitale calls LireCps
 * first, so every Vitale test re-inserts and re-reads the CPS before its own card goes in. Facture
 * starts from a read Vitale page, selects the first beneficiary and adds one session from Seance,
 * and the formatting tests send its result to the service. Serveur must run before UpdateAdriInfo,
 * because it writes the server's address to ADRI_URL.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Adri;
using Calnotia.Billing.Models.Beneficiary;
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Billing.Enums;
using LannoTix.Core.Models.Billing.FSVData.Billing;
using LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn;
using LannoTix.Core.Models.Billing.FSVData.Enums;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.ViewModels.Prescriptions;
using Xunit;

namespace Billing.Tests;

/// <summary>
/// Every test in the "Cartes" collection gets the same fixture, and xUnit runs them one at a time,
/// so no other test rewrites the card files that Inserer wrote while a read is under way.
/// </summary>
[Collection("Cartes")]
public class BillingTests(Cartes cartes)
{
    /// <summary>
    /// The CPS page: the PIN typed, the card read and its one situation taken.
    /// </summary>
    private async Task<InfoPS> LireCps()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);
        var lecteur = cartes.Lecteur(cartes.LecteurCps);
        var page = new ReadCPSViewModel(lecteur) { Password = Cartes.Pin };
        // A failed read shows the page's ErrorMessage as the assertion message.
        Assert.True(await page.ReadCPS(), page.ErrorMessage);
        // The card's data is taken from the reader object, where the read leaves it; a failed read
        // leaves the page's InfoPS null, as the wrong-PIN test shows.
        return lecteur.InfoPS;
    }

    /// <summary>
    /// The Vitale page opened on the Vitale reader once the CPS is unlocked: it reads the card at once.
    /// </summary>
    private async Task<ReadVitaleViewModel> LireVitale(string carte = Cartes.CarteVitale)
    {
        await LireCps();
        cartes.Inserer(Cartes.LecteurVitale, carte);
        // Checks that the monitor sees a Vitale card before the page is built, so a card file it
        // cannot classify fails here and not inside InitializeVitaleCard.
        Assert.Equal(CardType.Vitale, cartes.Lecteur(Cartes.LecteurVitale).CardType);
        var page = new ReadVitaleViewModel(cartes.Lecteur(Cartes.LecteurVitale));
        await page.InitializeVitaleCard();
        // Assert.True is used rather than NotNull so that a failure shows the page's ErrorMessage.
        Assert.True(page.VitaleCard != null, page.ErrorMessage);
        return page;
    }

    [Fact]
    public async Task LaCpsLueAvecLeBonCodeDonneLePorteurEtSaSituation()
    {
        var infoPS = await LireCps();

        Assert.Equal("MARTIN", infoPS.TitulairePS.NomPS);
        Assert.Equal(TypeIdentificationNationale.Rpps, infoPS.TitulairePS.TypeIdentificationNationale);
        Assert.Equal(CategorieCarte.T, infoPS.TitulairePS.CategorieCarte);
        // Single fails if the card yields zero or several situations; the next check compares by
        // reference that this very object was selected.
        var situation = infoPS.SituationsPS.Single();
        Assert.Same(situation, infoPS.SelectedSituationPS);
        Assert.Equal(1, situation.SituationFacturation);
        Assert.Equal("751234567", situation.IdentificationFacturation);
        Assert.Equal(CodeSpecialite.MasseurKinésithérapeute, situation.CodeSpecialite);
        Assert.Equal(CardType.CPS, cartes.Lecteur(cartes.LecteurCps).CardType);
    }

    [Fact]
    public async Task LeCodeSaisiSurUneCpsAUneSituationLaRendPrete()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);
        var page = new ReadCPSViewModel(cartes.Lecteur(cartes.LecteurCps)) { Password = Cartes.Pin };

        Assert.True(await page.ReadCPS());

        // The page leaves the PIN entry: no situation to choose, the card is ready.
        Assert.Equal(ReadCpsState.CardOk, page.CpsState);
    }

    [Fact]
    public async Task UnMauvaisCodePorteurEstRefuseParLaBibliotheque()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);
        var page = new ReadCPSViewModel(cartes.Lecteur(cartes.LecteurCps)) { Password = "9999" };

        // A wrong PIN makes ReadCPS return false and leaves no card data; the typed password is
        // cleared as well.
        Assert.False(await page.ReadCPS());
        Assert.Null(page.InfoPS);
        Assert.Null(page.Password);
        // The stand-in's code (0xF005) is in no range FSVErrorHelper decodes nor in its table.
        Assert.Equal("Erreur inconnue 61445\n\nContactez le support", page.ErrorMessage);
    }

    [Fact]
    public void SansCarteLaLectureEchoueEtLeMoniteurVoitLeRetrait()
    {
        cartes.Inserer(Cartes.LecteurVitale, Cartes.CarteVitale);
        // The card is inserted first so that the monitor has seen it; the removal then has a card
        // to take away.
        cartes.Retirer(Cartes.LecteurVitale);

        Assert.Equal(CardType.None, cartes.Lecteur(Cartes.LecteurVitale).CardType);
        Assert.False(cartes.Vitale.IsVitaleCard(Cartes.LecteurVitale));
        // The error code is the one left by the failed IsVitaleCard call just above.
        Assert.Equal(0xF003, cartes.Vitale.ErrorCode.Code);
    }

    [Fact]
    public async Task LaCarteVitaleLueDonneSesBeneficiairesEtLeursFiches()
    {
        var page = await LireVitale();
        var carte = page.VitaleCard;

        // The card holds two beneficiaries, so the page stops at beneficiary selection instead of
        // choosing one.
        Assert.Equal(ReadVitaleState.Bs03SelectBeneficiary, page.VitaleState);
        Assert.Equal(TypeCarteVitale.D, carte.DonneesAssure.TypeCarteVitale);
        Assert.Equal("1850575123456", carte.DonneesAssure.NumeroNationalImmatriculation);
        Assert.Equal(751, carte.DonneesAssure.CaisseGestionnaire);
        Assert.Equal(["Pierre", "Léa"], carte.Beneficiaires.Select(x => x.Identite.Prenom));
        Assert.Equal("75500017", carte.Beneficiaires[0].Mutuelle.IdentificationMutuelle);
        // Card dates stay as twelve-digit strings: year, month, day, then 0000.
        Assert.Equal("202612310000", carte.Beneficiaires[0].PeriodesDroitMutuelle.Single().DateFinDroitMutuelle);
        // Only Pierre's part of the card carries a mutual-insurance line, so Léa's Mutuelle is
        // null rather than empty.
        Assert.Null(carte.Beneficiaires[1].Mutuelle);
        var enfant = carte.Beneficiaires[1];
        Assert.Equal("Enfant", enfant.Identite.Qualite.ToString());
        Assert.Equal("201503020000", enfant.Identite.DateNaissance);
        Assert.Equal("202812310000", enfant.PeriodesDroitAmo.Single().DateFinAmo);
        Assert.Equal(100, enfant.PeriodesCodeCouverture.Single().CodeSituation);
        // The patient file of the same NIR, rank and birth date is the insured's, none is the child's.
        Assert.Equal(Cartes.Pierre.Id, page.Beneficiaires[0].Patients.Single().Patient.Id);
        Assert.Empty(page.Beneficiaires[1].Patients);
        // The serial number comes back through the out parameter, read from the same card file.
        Assert.True(cartes.Vitale.GetVitaleSerialNumber(Cartes.LecteurVitale, out var serie));
        Assert.Equal("00112233", serie);
    }

    [Fact]
    public async Task UnGroupeDeLaCarteVitaleQueLAppliNeLitPasNEmpechePasSaLecture()
    {
        // The child's card with a group 110 after her coverage, one the app maps to nothing.
        var page = await LireVitale(Cartes.CarteVitaleDeLea + "\n110|1|202501010000|202812310000");

        // This card has one beneficiary, so SelectedBeneficiaire is set without a call to
        // SetBeneficiaire; the extra group must not change her coverage.
        var lea = page.SelectedBeneficiaire.VitaleBeneficiaire;
        Assert.Equal("Léa", lea.Identite.Prenom);
        Assert.Equal(100, lea.PeriodesCodeCouverture.Single().CodeSituation);
    }

    /// <summary>
    /// One session of a prescription to bill for the beneficiary's patient file, as the prescriptions
    /// page lists it.
    /// </summary>
    private static PrescriptionBooking Seance(BeneficiaireViewModel beneficiaire) =>
        new(new Prescription { Id = 7, PrescriptionDate = new DateTime(2026, 2, 1) })
        {
            // Single throws unless exactly one patient file matched, so Seance works for Pierre
            // but not for Léa, who has none.
            PatientBeneficiaire = beneficiaire.Patients.Single(),
            AppointmentPrescriptions = [new AppointmentPrescription { Appointment = new Appointment { StartDateTime = new DateTime(2026, 3, 2, 10, 0, 0) } }],
            IsSelected = true,
        };

    private static EntreeFormaterFacture Facture(ReadVitaleViewModel page)
    {
        // The first beneficiary is Pierre, the only one with a patient file, which Seance needs.
        page.SetBeneficiaire(page.Beneficiaires[0]);
        // Combines the CPS data held by the page with the one selected session into the service's
        // input.
        return BillingHelper.PrepareFormat(page.InfoPS, Seance(page.SelectedBeneficiaire));
    }

    [Fact]
    public async Task LesSeancesDuBeneficiaireSontFormateesAvecLaCpsLueSurSaPage()
    {
        var page = await LireVitale();
        page.SetBeneficiaire(page.Beneficiaires[0]);
        // The page's InfoPS is the CPS read by LireVitale; Format is expected to mark the
        // prescription IsFormatOk with no error message.
        var facturation = new PrescriptionsToBillViewModel(page.SelectedBeneficiaire, page.InfoPS) { Prescriptions = [Seance(page.SelectedBeneficiaire)] };

        facturation.Format();

        var prescription = facturation.Prescriptions.Single();
        Assert.True(prescription.IsFormatOk, prescription.ErrorMessage);
    }

    [Fact]
    public async Task LaFactureFormateeRendLaFseCalculeeDesGroupesEnvoyes()
    {
        var page = await LireVitale();

        // One "RAM" act: coefficient 7,52 at 2,15 € (16,17 €), 60 % AMO (9,70 €).
        Assert.True(cartes.Vitale.TryFormatFacture(Facture(page), out var sortie), cartes.Vitale.LastMessage);

        // 7,52 × 2,15 = 16,168, rounded to 16,17; 60 % of that is 9,702, rounded to 9,70; the CRL
        // writes both in cents as 1617 and 970, and its date part follows the clock of the run.
        Assert.Equal($"001000001;1850575123456;{DateTime.Now:yyyyMMdd}0000;1;1617;970", sortie.Fse.CrlFse);
    }

    [Fact]
    public async Task UnTotalIncoherentEstRefuseEtDesigneSonChamp()
    {
        var facture = Facture(await LireVitale());
        // Lowering the total by 17 cents, from 1617 to 1600, makes it disagree with the act it
        // sums.
        facture.TotalFacture.TotalMontantsFactures -= 17;

        Assert.False(cartes.Vitale.TryFormatFacture(facture, out _));

        // Only the range of the error code is pinned, not one value; Details then names the
        // rejected field by its full type path.
        Assert.InRange(cartes.Vitale.ErrorCode.Code, 0xC300, 0xCFFF);
        Assert.Equal("LannoTix.Core.Models.Billing.FSVData.Billing.FormatIn.TotalFacture.TotalMontantsFactures", cartes.Vitale.ErrorCode.Details);
    }

    [Fact]
    public async Task LaFactureEstEcriteEnGroupesFsvDansLOrdreDesPositions()
    {
        // Serialize returns the byte zone and also the groups it wrote, which are used again below
        // for the total.
        var zone = FSVConverter.Serialize(Facture(await LireVitale()), out var groupes);
        // The array is pinned so that ParseGroups can read it through a raw address without the
        // garbage collector moving it; the handle is freed in finally even if the assertion fails.
        var relus = System.Runtime.InteropServices.GCHandle.Alloc(zone, System.Runtime.InteropServices.GCHandleType.Pinned);
        try
        {
            var ids = FSVConverter.ParseGroups(relus.AddrOfPinnedObject(), zone.Length).Select(x => (int)x.Id);
            // Assert.Equal on the sequence checks the order of the group ids as well as which ids
            // are present.
            Assert.Equal([1110, 1120, 1130, 1211, 1310, 1410, 1420, 1511, 1610, 1910], ids);
        }
        finally
        {
            relus.Free();
        }
        // The total's group is decoded back into TotalFacture, skipping its first three bytes, and
        // must hold the same 1617 cents that the act produced.
        var total = groupes.Single(x => x.Id == 1910).DataTemp.Skip(3).ToArray().ToGroupClass<TotalFacture>();
        Assert.Equal(1617, total.TotalMontantsFactures);
    }

    [Fact]
    public async Task LesDroitsAdriSontDemandesAvecLaCpsEtAppliquesAuBeneficiaire()
    {
        // The child's own card: the page takes its one beneficiary without a choice.
        var page = await LireVitale(Cartes.CarteVitaleDeLea);
        // await using stops the server when the test ends, after the assertions.
        await using var serveur = await Serveur();
        // Read from the card: the C2S managed by the AMO, over her AMO rights period.
        Assert.Equal(SituationSpecifiqueC2S.C2SGereParAMO, page.SelectedBeneficiaire.SituationSpecifiqueC2S);
        Assert.Equal(SituationSpecifique.C2S, page.SelectedBeneficiaire.SituationSpecifique);
        // Both dates come from the card, before ADRi is asked.
        Assert.Equal((new DateTime(2025, 1, 1), new DateTime(2028, 12, 31)), (page.SelectedBeneficiaire.SituationSpecifiqueStart, page.SelectedBeneficiaire.SituationSpecifiqueEnd));

        await page.UpdateAdriInfo();

        Assert.Null(page.AdriErrorMessage);
        // The service's rights (to 2027) replace the card's (to 2028).
        var beneficiaire = page.SelectedBeneficiaire;
        Assert.Equal("ADRi", beneficiaire.Medium.ToString());
        Assert.Equal("Léa", beneficiaire.InfoADRi.Droits.Reponse.BeneficiaireDeSoins.Prenom);
        // 2027-12-31 is the period seeded in Serveur; the card gave 2028-12-31.
        Assert.Equal(new DateTime(2027, 12, 31), beneficiaire.PeriodeDroitAmo.Single().DateFin);
        Assert.Equal("Droits AMO ouverts", beneficiaire.AdriDroitAmoString);
        Assert.Equal("Enfant", beneficiaire.SituationAdministrativeAmo.CodeQualite.ToString());
    }

    [Fact]
    public async Task UnBeneficiaireInconnuDAdriRendLErreurDuService()
    {
        var page = await LireVitale();
        // The server knows only Léa, so the request about Pierre must fail.
        await using var serveur = await Serveur();
        // Pierre is selected by hand, because this card has two beneficiaries.
        page.SetBeneficiaire(page.Beneficiaires[0]);

        await page.UpdateAdriInfo();

        // The service's error code reaches the page's message, and the page moves to its manual
        // ADRi request state.
        Assert.Contains("E1001", page.AdriErrorMessage);
        Assert.Equal(ReadVitaleState.Bs05AdriManualRequest, page.VitaleState);
    }

    /// <summary>
    /// The ADRi stand-in over HTTPS on 127.0.0.1 with the fixture's trusted certificate, seeded with the child.
    /// </summary>
    private async Task<AdriServer> Serveur()
    {
        // Seeds one beneficiary under the insured's NIR 1850575123456, with Léa's own NIR, her
        // birth date and her rights to 2027-12-31; the certificate is the one the fixture placed
        // in the user's root store.
        var serveur = await AdriServer.StartAsync(
        [
            new Beneficiaire("1850575123456", "12", "2015-03-02", 1, "DUPONT", "Léa", Nir: "2150575123456", Cle: "34", CodeQualite: "6",
                DroitsAmo: [new Periode("2025-01-01", "2027-12-31")]),
        ], cartes.CertificatAdri);
        // This is set after StartAsync because the address comes from the started server; only
        // .NET's copy of the environment is changed here.
        Environment.SetEnvironmentVariable("ADRI_URL", serveur.Url);
        return serveur;
    }
}
