using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LannoTix.Core;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Services.Billing;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xunit;

namespace Billing.Tests;

/// <summary>
/// The card readers (folders the SESAM-Vitale and PC/SC stand-ins look in), a SoftHSM2 token
/// holding the CPS signing key and certificate, and the app's billing services registered as the
/// app registers them.
/// </summary>
public sealed class Cartes : IDisposable
{
    public const string Pin = "1234";
    public const string LecteurVitale = "Lecteur Vitale";

    public string Racine { get; } = Directory.CreateTempSubdirectory("lecteurs").FullName;
    public string LecteurCps { get; }
    public RSA CleCps { get; } = RSA.Create(2048);
    public X509Certificate2 CertificatAdri { get; }

    public Cartes()
    {
        Reglage("SESAM_VITALE_INI", Racine);
        Reglage("PCSC_LECTEURS", Racine);
        Reglage("CPS_PKCS11_MODULE", "/usr/lib/softhsm/libsofthsm2.so");
        // Error reports the app posts go to a port where nothing listens, not to the app's server.
        Reglage("APPOINTMENTS_URL", "http://127.0.0.1:9/");
        Reglage("APP_URL", "http://127.0.0.1:9/");

        // The CPS token: SoftHSM2 in a folder of its own, with the key and a self-signed
        // certificate carrying the CPS card-type extension (third byte 0 = CPS).
        var hsm = Directory.CreateTempSubdirectory("softhsm").FullName;
        Directory.CreateDirectory(Path.Combine(hsm, "tokens"));
        File.WriteAllText(Path.Combine(hsm, "softhsm2.conf"), $"directories.tokendir = {hsm}/tokens\nobjectstore.backend = file\n");
        Reglage("SOFTHSM2_CONF", Path.Combine(hsm, "softhsm2.conf"));
        var request = new CertificateRequest("CN=MARTIN Jean, O=CABINET MARTIN", CleCps, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509Extension("1.2.250.1.71.1.2.2", new byte[] { 0x04, 0x01, 0x00 }, false));
        var certificat = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        File.WriteAllText(Path.Combine(hsm, "cle.pem"), CleCps.ExportPkcs8PrivateKeyPem());
        File.WriteAllBytes(Path.Combine(hsm, "certificat.der"), certificat.RawData);
        Run("softhsm2-util", $"--init-token --free --label CPS --pin {Pin} --so-pin 12345678");
        Run("softhsm2-util", $"--import {hsm}/cle.pem --token CPS --label CPS_PRIV_SIG --id 01 --pin {Pin}");
        Run("pkcs11-tool", $"--module /usr/lib/softhsm/libsofthsm2.so --token-label CPS --login --pin {Pin} --write-object {hsm}/certificat.der --type cert --label \"Certificat de Signature CPS\" --id 01");

        // The CPS reader is the token's slot (SoftHSM lists it before its free slot): the PKCS#11
        // slot description is the reader's name.
        LecteurCps = Cryptoki.Instance.GetSlotList(true).First().Info.Description;
        Directory.CreateDirectory(Path.Combine(Racine, LecteurCps));
        Directory.CreateDirectory(Path.Combine(Racine, LecteurVitale));

        // The ADRi stand-in's certificate (SAN 127.0.0.1), trusted by the user's root store, which
        // .NET on Linux reads at each chain build. Its subject is unique: OpenSSL picks a trust
        // anchor by subject name, and another "CN=127.0.0.1" left in the store would be taken instead.
        using (var cleAdri = RSA.Create(2048))
        {
            var demande = new CertificateRequest($"CN=127.0.0.1, OU=ADRi {Guid.NewGuid():N}", cleAdri, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(System.Net.IPAddress.Loopback);
            demande.CertificateExtensions.Add(san.Build());
            using var autoSigne = demande.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            CertificatAdri = X509CertificateLoader.LoadPkcs12(autoSigne.Export(X509ContentType.Pfx), null);
        }
        using (var racines = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            racines.Open(OpenFlags.ReadWrite);
            racines.Add(X509CertificateLoader.LoadCertificate(CertificatAdri.RawData));
        }

        // The app after a login: its services as App registers them (the SESAM-Vitale library and
        // the card readers among them) and the user's local store, holding the insured's patient file.
        AndroidStandIn.Essentials.Install();
        App.IsTesting = true;
        MobileUnity.RegisterInstance<IFileService>(new TestFiles.DeviceFiles(Directory.CreateTempSubdirectory("billing").FullName));
        App.RegisterServices();
        DbAccessor.Current.InitializeDb("billing").GetAwaiter().GetResult();
        App.RegisterServicesAfterLocals();
        DbAccessor.Current.InsertAllAsync(new object[] { Pierre }).GetAwaiter().GetResult();
    }

    /// <summary>The insured's patient file: his NIR, rank and birth date as on the card.</summary>
    public static readonly Patient Pierre = new()
    {
        Id = 41, LastName = "DUPONT", FirstName = "Pierre", Nir = "1850575123456", RangNaissance = 1, BirthDate = new DateTime(1985, 5, 12),
    };

    /// <summary>
    /// A setting for the app and for the native libraries loaded in this process (PC/SC stand-in,
    /// SoftHSM2), which read the C environment: on Linux, Environment.SetEnvironmentVariable only
    /// changes .NET's copy.
    /// </summary>
    private static void Reglage(string nom, string valeur)
    {
        Environment.SetEnvironmentVariable(nom, valeur);
        setenv(nom, valeur, 1);
    }

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    private static void Run(string program, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardError = true })!;
        var output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"{program} {arguments}: {output}");
    }

    internal IUsbMonitor Monitor => MobileUnity.Resolve<IUsbMonitor>();

    internal VitaleService Vitale => (VitaleService)MobileUnity.Resolve<IVitaleService>();

    internal CardReaderInfo Lecteur(string nom) => Monitor.CardReaderInfos.Single(x => x.DeviceName == nom);

    /// <summary>
    /// Inserts a card (its file in the reader's folder) and lets the monitor see it.
    /// </summary>
    public void Inserer(string lecteur, string carte)
    {
        File.WriteAllText(Path.Combine(Racine, lecteur, "carte"), carte, System.Text.Encoding.Latin1);
        Monitor.Initialize();
        Monitor.RefreshMonitor();
    }

    public void Retirer(string lecteur)
    {
        File.Delete(Path.Combine(Racine, lecteur, "carte"));
        Monitor.RefreshMonitor();
    }

    public const string CarteCps = """
        # CPS de test : un masseur-kinésithérapeute libéral
        CPS 1234
        1|0|8|10101234567|8|13|MARTIN|Jean|T
        2|\x01|0|1|31|4|123456789|1|CABINET MARTIN|751234567|8|||1|26|30|00|0|0|0|1|1
        """;

    public const string CarteVitale = """
        VITALE
        101|D|00112233|202812310000||||A|1850575123456|12|01|751|0000|10|
        102|0|202501010000|202812310000
        104|DUPONT||Pierre|12 rue des Lilas||75011 PARIS|||1850575123456|12|201001010000|198505120000|1|0|0|202501010000|202812310000|
        105|202501010000|202812310000
        106|202501010000|202812310000|0|0100
        107|75500017|O|1|||
        108|202501010000|202612310000
        104|DUPONT||Léa|12 rue des Lilas||75011 PARIS|||2150575123456|34||201503020000|1|6|0|202501010000|202812310000|
        105|202501010000|202812310000
        106|202501010000|202812310000|0|0100
        """;

    /// <summary>The child's own card: one beneficiary, with the C2S managed by her AMO (service code 1).</summary>
    public const string CarteVitaleDeLea = """
        VITALE
        101|D|00112234|202812310000||||A|1850575123456|12|01|751|0000|10|
        102|0|202501010000|202812310000
        104|DUPONT||Léa|12 rue des Lilas||75011 PARIS|||2150575123456|34||201503020000|1|6|1|202501010000|202812310000|
        105|202501010000|202812310000
        106|202501010000|202812310000|0|0100
        """;

    public void Dispose()
    {
        using (var racines = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            racines.Open(OpenFlags.ReadWrite);
            racines.Remove(CertificatAdri);
        }
        Directory.Delete(Racine, true);
    }
}

[CollectionDefinition("Cartes")]
public class CartesCollection : ICollectionFixture<Cartes>
{
}
