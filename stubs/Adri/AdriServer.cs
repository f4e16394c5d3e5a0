// Stand-in for the ADRi service (acquisition des droits intégrée): the SOAP 1.2 endpoint the app's
// AdriServiceReference.ADRServicePortTypeClient posts acquerirLesDroits to. It listens over HTTPS
// on 127.0.0.1, reads the request (insured's NIR, beneficiary's birth date and rank, reference
// date), answers the rights of the beneficiary it was seeded with, and answers a SOAP fault
// carrying siram:Erreur for an unknown beneficiary. It checks that the wsse:Security header holds
// a SAML assertion whose signature (RSA-SHA256 over the exclusive-canonical SignedInfo) verifies
// with the certificate of its KeyInfo.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Adri;

/// <summary>A rights period (dates yyyy-MM-dd).</summary>
public record Periode(string Debut, string Fin, string CodeAld = null, string CodeSituation = null);

/// <summary>A beneficiary the server knows, with the insured it depends on and its AMO rights.</summary>
public record Beneficiaire(
    string NirAssure, string CleAssure, string DateNaissance, int Rang,
    string NomUsuel, string Prenom, string NomDeFamille = null,
    string Nir = null, string Cle = null, string CodeQualite = "0",
    string CodeRegime = "01", string CodeCaisse = "751", string CodeCentre = "0000", string CodeGestion = "10",
    List<Periode> DroitsAmo = null, List<Periode> Couvertures = null);

public sealed class AdriServer : IAsyncDisposable
{
    private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
    private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    private static readonly XNamespace Saml = "urn:oasis:names:tc:SAML:2.0:assertion";
    private static readonly XNamespace Dsig = "http://www.w3.org/2000/09/xmldsig#";
    private static readonly XNamespace Req = "urn:ir:se_req_adr";
    private static readonly XNamespace Rep = "urn:ir:se_info_adr";
    private static readonly XNamespace Siram = "urn:siram";

    private readonly WebApplication _app;
    private readonly IReadOnlyList<Beneficiaire> _beneficiaires;

    /// <summary>The endpoint address, https://127.0.0.1:port/lps.</summary>
    public string Url { get; private set; }

    private AdriServer(WebApplication app, IReadOnlyList<Beneficiaire> beneficiaires)
    {
        _app = app;
        _beneficiaires = beneficiaires;
    }

    public static List<Beneficiaire> ReadSeed(string path) =>
        JsonSerializer.Deserialize<List<Beneficiaire>>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

    /// <summary>Starts listening on 127.0.0.1 (port 0: any free port) with the given certificate.</summary>
    public static async Task<AdriServer> StartAsync(IReadOnlyList<Beneficiaire> beneficiaires, X509Certificate2 certificate, int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(certificate)));
        var app = builder.Build();
        var server = new AdriServer(app, beneficiaires);
        app.MapPost("/lps", server.Handle);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.Url = new Uri(new Uri(address), "/lps").ToString();
        return server;
    }

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();

    private async Task<IResult> Handle(HttpRequest request)
    {
        XDocument envelope;
        try
        {
            envelope = await XDocument.LoadAsync(request.Body, LoadOptions.None, default);
        }
        catch (System.Xml.XmlException e)
        {
            return Fault("soap:Sender", "siram:Client", "Message SOAP illisible", "E0001", e.Message, null);
        }

        if (!(request.ContentType ?? "").StartsWith("application/soap+xml", StringComparison.Ordinal))
            return Fault("soap:Sender", "siram:Client", "SOAP 1.2 attendu", "E0001", "Le type de contenu doit être application/soap+xml.", null);

        var header = envelope.Root?.Element(Soap + "Header");
        var messageId = header?.Elements().FirstOrDefault(e => e.Name.LocalName == "MessageID")?.Value;
        var assertion = header?.Element(Wsse + "Security")?.Element(Saml + "Assertion");
        if (!SignatureValide(assertion?.Element(Dsig + "Signature")))
            return Fault("soap:Sender", "siram:Securite", "Authentification refusée", "E0002",
                "Aucune assertion SAML à la signature valide dans l'en-tête de sécurité.", messageId);

        var requete = envelope.Root.Element(Soap + "Body")?.Element(Req + "Requete");
        var beneficiaire = requete?.Element(Req + "BeneficiaireDeSoins");
        var nirAssure = beneficiaire?.Element(Req + "Assure")?.Element(Req + "NIRassure")?.Element(Req + "Num")?.Value;
        var dateNaissance = beneficiaire?.Element(Req + "DatedeNaissance")?.Value;
        var rang = beneficiaire?.Element(Req + "SituationAdministrativeAMO")?.Element(Req + "RangdeNaissance")?.Value;
        var dateReference = requete?.Element(Req + "DatedeReference")?.Value;
        if (nirAssure == null || dateNaissance == null || rang == null || dateReference == null)
            return Fault("soap:Sender", "siram:Client", "Requête incomplète", "E0003",
                "La requête doit donner le NIR de l'assuré, la date et le rang de naissance du bénéficiaire et la date de référence.", messageId);

        var connu = _beneficiaires.FirstOrDefault(b => b.NirAssure == nirAssure && b.DateNaissance == dateNaissance && b.Rang.ToString() == rang.TrimStart('0'));
        if (connu == null)
            return Fault("soap:Sender", "siram:Metier", "Bénéficiaire inconnu", "E1001",
                "Aucun bénéficiaire ne correspond à l'assuré, la date et le rang de naissance demandés.", messageId);

        return Soap12(new XElement(Rep + "Reponse",
            new XElement(Rep + "DatedelaReponse", DateTime.UtcNow.ToString("yyyy-MM-dd")),
            new XElement(Rep + "DatedeReference", dateReference),
            new XElement(Rep + "CompteRendu",
                new XElement(Rep + "CodeduDiagnostic", "00"),
                new XElement(Rep + "LibelleduDiagnostic", "Droits trouvés")),
            Reponse(connu)));
    }

    /// <summary>The SignatureValue verifies, over the canonical SignedInfo, with the KeyInfo's certificate.</summary>
    private static bool SignatureValide(XElement signature)
    {
        var valeur = signature?.Element(Dsig + "SignatureValue")?.Value;
        var certificat = signature?.Element(Dsig + "KeyInfo")?.Element(Dsig + "X509Data")?.Element(Dsig + "X509Certificate")?.Value;
        var signedInfo = signature?.Element(Dsig + "SignedInfo");
        if (string.IsNullOrEmpty(valeur) || string.IsNullOrEmpty(certificat) || signedInfo == null)
            return false;
        try
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(signedInfo.ToString(SaveOptions.DisableFormatting));
            var c14n = new XmlDsigExcC14NTransform();
            c14n.LoadInput(document);
            var canonique = ((MemoryStream)c14n.GetOutput(typeof(Stream))).ToArray();
            using var cle = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(certificat)).GetRSAPublicKey();
            return cle != null && cle.VerifyData(canonique, Convert.FromBase64String(valeur), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        catch (Exception e) when (e is FormatException or CryptographicException or XmlException)
        {
            return false;
        }
    }

    private static XElement Reponse(Beneficiaire b) =>
        new(Rep + "BeneficiaireDeSoins",
            new XElement(Rep + "NomUsuel", b.NomUsuel),
            b.NomDeFamille == null ? null : new XElement(Rep + "NomdeFamille", b.NomDeFamille),
            new XElement(Rep + "Prenom", b.Prenom),
            b.Nir == null ? null : new XElement(Rep + "NIRcertifie", new XElement(Rep + "Num", b.Nir), new XElement(Rep + "Cle", b.Cle)),
            new XElement(Rep + "DatedeNaissance", b.DateNaissance),
            new XElement(Rep + "SituationAdministrativeAMO",
                new XElement(Rep + "RangDeNaissance", b.Rang),
                new XElement(Rep + "CodeQualite", b.CodeQualite)),
            new XElement(Rep + "Assure",
                new XElement(Rep + "NIRassure", new XElement(Rep + "Num", b.NirAssure), new XElement(Rep + "Cle", b.CleAssure)),
                new XElement(Rep + "CodeGestionAMassure", b.CodeGestion),
                new XElement(Rep + "OrganismeAMO",
                    new XElement(Rep + "CodeRegime", b.CodeRegime),
                    new XElement(Rep + "CodeCaisseGestionnaire", b.CodeCaisse),
                    new XElement(Rep + "CodeCentreGestionnaire", b.CodeCentre))),
            (b.DroitsAmo ?? []).Select(p => new XElement(Rep + "PeriodesDroitsAMO",
                new XElement(Rep + "DatedeDebutdeDroitsAMO", p.Debut),
                new XElement(Rep + "DatedeFindeDroitsAMO", p.Fin))),
            (b.Couvertures ?? []).Select(p => new XElement(Rep + "PeriodesDeCodeCouverture",
                p.CodeAld == null ? null : new XElement(Rep + "CodeALD", p.CodeAld),
                p.CodeSituation == null ? null : new XElement(Rep + "CodeSituation", p.CodeSituation),
                new XElement(Rep + "DatedeDebutdeCouverture", p.Debut),
                new XElement(Rep + "DatedeFindeCouverture", p.Fin))));

    private static IResult Soap12(XElement body, int status = 200)
    {
        var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body));
        return Results.Text(envelope.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8", Encoding.UTF8, status);
    }

    /// <summary>A SOAP fault, sent with HTTP 500 whatever its code, as SOAP stacks commonly do: the
    /// WCF client reads a fault only from a 500 answer.</summary>
    private static IResult Fault(string code, string subcode, string reason, string erreurCode, string erreur, string messageId) =>
        Soap12(new XElement(Soap + "Fault",
            new XElement(Soap + "Code",
                new XElement(Soap + "Value", code),
                new XElement(Soap + "Subcode", new XElement(Soap + "Value", new XAttribute(XNamespace.Xmlns + "siram", Siram), subcode))),
            new XElement(Soap + "Reason", new XElement(Soap + "Text", new XAttribute(XNamespace.Xml + "lang", "fr"), reason)),
            new XElement(Soap + "Detail",
                new XElement(Siram + "Erreur", new XAttribute(XNamespace.Xmlns + "siram", Siram),
                    new XAttribute("code", erreurCode), new XAttribute("severite", "2"), new XAttribute("messageID", messageId ?? ""), erreur))),
            500);
}
