using Adri;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.ViewModels.Prescriptions;
using Xunit;

namespace Billing.Tests;

[Collection("Cartes")]
public class AdriSansCarteTests(Cartes cartes)
{
    /// <summary>
    /// "Requête ADRi" of the cards page with the CPS unlocked and no Vitale card: the beneficiary typed
    /// is answered, shown with the insured's patient file, and billed as after a card read.
    /// </summary>
    [Fact]
    public async Task LaRequeteAdriSansCarteDonneLeBeneficiaireSaisiAFacturer()
    {
        cartes.Inserer(cartes.LecteurCps, Cartes.CarteCps);
        Assert.True(await new ReadCPSViewModel(cartes.Lecteur(cartes.LecteurCps)) { Password = Cartes.Pin }.ReadCPS());
        await using var serveur = await AdriServer.StartAsync(
            [new Beneficiaire("1850575123456", "12", "1985-05-12", 1, "DUPONT", "Pierre", Nir: "1850575123456", Cle: "12", DroitsAmo: [new Periode("2025-01-01", "2027-12-31")])],
            cartes.CertificatAdri);
        Environment.SetEnvironmentVariable("ADRI_URL", serveur.Url);
        var page = new ReadVitaleViewModel();
        await page.InitializeVitaleCard();
        // A first request with a mistyped NIR is refused; the NIR corrected, the request is made again.
        page.AdRiRequestInfo.AssureNir = "1850575999999";
        page.AdRiRequestInfo.AssureCleNir = "12";
        page.AdRiRequestInfo.BirthDate = new DateTime(1985, 5, 12);
        await page.GetAdriInfo(true);
        Assert.Equal(ReadVitaleState.Bs05AdriManualRequest, page.VitaleState);
        page.AdRiRequestInfo.AssureNir = "1850575123456";

        await page.GetAdriInfo(true);

        Assert.Equal(ReadVitaleState.Bs02ShowBeneficiaryInfo, page.VitaleState);
        Assert.Equal(("DUPONT Pierre", "1850575123456"), (page.SelectedBeneficiaire.ToString(), page.SelectedBeneficiaire.VitaleBeneficiaire.Identite.Nir));
        Assert.Equal(new DateTime(2027, 12, 31), page.SelectedBeneficiaire.PeriodeDroitAmo.Single().DateFin);
        var fiche = page.SelectedBeneficiaire.Patients.Single();
        Assert.Equal(Cartes.Pierre.Id, fiche.Patient.Id);
        page.Next();
        Assert.Equal(ReadVitaleState.Bs20IdentificationDroitAmo, page.VitaleState);
        // "Interroger ADRi" again, from the beneficiary typed.
        await page.UpdateAdriInfo();
        Assert.Equal(ReadVitaleState.Bs20IdentificationDroitAmo, page.VitaleState);
        var seance = new PrescriptionBooking(new Prescription { Id = 8, PrescriptionDate = new DateTime(2026, 2, 1) })
        {
            PatientBeneficiaire = fiche,
            AppointmentPrescriptions = [new AppointmentPrescription { Appointment = new Appointment { StartDateTime = new DateTime(2026, 3, 2, 10, 0, 0) } }],
            IsSelected = true,
        };
        var facturation = new PrescriptionsToBillViewModel(page.SelectedBeneficiaire, page.InfoPS) { Prescriptions = [seance] };
        facturation.Format();
        Assert.True(seance.IsFormatOk, seance.ErrorMessage);
    }
}
