using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using LannoTix.Core.Helpers.Billing.Assertions.saml;
using LannoTix.Core.Interfaces.Billing;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Helpers.Billing;
/// <summary>
/// Mplémentation de la plupart des règles énoncées dans le guide d'intégration et saml.
/// est implémenté de façon statique (pas de plusieur certificats ou de clés outrepassant les règles).
/// Date :08/12/2023
/// </summary>
class AssertionBuilder
{
    /// <summary>
    /// structure de base de l'assertion.
    /// </summary>
    const string AssertionBase = "<Assertion xmlns=\"urn:oasis:names:tc:SAML:2.0:assertion\" ID=\"$ID$\" IssueInstant=\"$IssueInstant$\" Version=\"2.0\"><Issuer>$Issuer$</Issuer><Subject><NameID>$NameID$</NameID></Subject></Assertion>";

    /// <summary>
    /// structure de base de la signature.
    /// </summary>
    const string SignatureBase = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">$SignedInfo$<SignatureValue>$SignatureValue$</SignatureValue><KeyInfo>$KeyInfo$</KeyInfo></Signature>";

    /// <summary>
    /// structure de base des calculs de signature.
    /// </summary>
    private const string SignedinfoBase = "<SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"$SignatureAlgo$\"/><Reference URI=\"$URI$\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><DigestValue>$DigestValue$</DigestValue></Reference></SignedInfo>";

    /// <summary>
    /// structure de base des calculs de signature avec les filles de SignedInfo en C14N
    /// </summary>
    private const string C14NsignedinfoBase = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"$SignatureAlgo$\"></SignatureMethod><Reference URI=\"$URI$\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"></Transform><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"></DigestMethod><DigestValue>$DigestValue$</DigestValue></Reference></SignedInfo>";

    /// <summary>
    /// Supplies the certificate, the signature algorithm URI, the signing operation and the KeyInfo
    /// content used for every assertion built by this instance.
    /// </summary>
    private readonly ISignatureProvider _signatureProvider;

    /// <summary>
    /// Durée de réutilisation de l'assertion générée, en secondes.
    /// </summary>
    public double AssertionExpiration { get; set; } = 40;

    /// <summary>
    /// exemple : "matricule='01230'; code_structure='0123';prenom_nom='John Doe';code_cat_prof='SM'".
    /// /!\ les simple guillement sont une spécificitée C#, il faut scaper les double guillements dans le cas d'un json.
    /// </summary>
    public SamlAttributeStatement AttributeStatement { get; }

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="signatureProvider">fournisseur du certificat et de la signature.</param>
    public AssertionBuilder(ISignatureProvider signatureProvider)
    {
        _signatureProvider = signatureProvider;
        AttributeStatement = new();
    }

    /// <summary>
    /// Cached assertion and its build time, reused by Build() until AssertionExpiration seconds
    /// have passed.
    /// </summary>
    private XDocument _assertion;
    private DateTime _lastGenerationDate;

    /// <summary>
    /// Construit l'asssertion à partir des attributs fixés à l'initialisation.
    /// </summary>
    /// <returns>XDocument de l'assertion</returns>
    public XDocument Build()
    {
        // The certificate and card type are read on every call, even when the cached assertion is
        // returned.
        var cert = _signatureProvider.Certificate;
        string cardType = GetCardType(cert);

        var now = MobileUnity.Resolve<IDateTimeService>().Now;

        // L'assertion générée est réutilisée telle quelle tant qu'elle a
        // moins de AssertionExpiration secondes.
        if(_assertion != null)
        {
            // The age is measured with the injected date service, not the clock used for
            // IssueInstant. With the default of 40, an assertion built at 10:00:00 is reused up to
            // 10:00:39.999.
            var isStillValid = (now - _lastGenerationDate).TotalSeconds < AssertionExpiration;
            if (isStillValid)
                return _assertion;
        }

        // The certificate subject is used as the issuer. The card type is used as the NameID
        // qualifier, and the certificate's simple name is used as the NameID.
        _assertion = Build(true, "urn:oasis:names:tc:SAML:1.1:nameid-format:X509SubjectName", cert.Subject, cardType, cert.GetNameInfo(X509NameType.SimpleName, false));
        _lastGenerationDate = now;
        return _assertion;
    }

    /// <summary>
    /// Construit l'asssertion à partir des attributs fixés à l'initialisation.
    /// </summary>
    /// <Param name="avecSignature">SI faux ne signe pas l'assertion</Param>
    /// <Param name="issuerFormat">format si doit être différent du défaut, sinon null</Param>
    /// <Param name="issuer">l'issuer doit être le même que le nameID si on utilise le même certificat leaf (CertPayload)</Param>
    /// <Param name="nameQualifier">ex : CPS</Param>
    /// <Param name="nameId">ex : appli de test pour les FSI ("FSI SEL WORKER 01")</Param>
    /// <returns>XDocument de l'assertion</returns>
    private XDocument Build(bool avecSignature, string issuerFormat, string issuer, string nameQualifier, string nameId)
    {
        // The assertion is built by text substitution, so the placeholder and tag strings below
        // must match AssertionBase exactly.
        StringBuilder assertion = new StringBuilder(AssertionBase);

        // The ID starts with an underscore because an XML ID must not begin with a digit, which a
        // GUID can. Signature() later reads this ID back from the text.
        assertion.Replace("$ID$", "_" + Guid.NewGuid().ToString());
        assertion.Replace("$IssueInstant$", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));//exemple : "2003-04-17T00:46:02Z"

        //issuerFormat
        if (issuerFormat != null)
            assertion.Replace("<issuer>", "<Issuer IssuerFormat=\"" + issuerFormat + "\">");

        assertion.Replace("$Issuer$", issuer);

        // This must run before the NameID value is substituted, because it matches the bare
        // "<NameID>" tag.
        if (nameQualifier != null)
            assertion.Replace("<NameID>", "<NameID NameQualifier=\"" + nameQualifier + "\">");

        assertion.Replace("$NameID$", nameId);

        //Ressources supplémentaires (valeurs contextuelles)
        if(AttributeStatement != null)
            assertion.Replace("</Assertion>", AttributeStatement.SerializedAttributeStatement + "</Assertion>");

        //on signe l'assertion
        if (avecSignature)
            assertion.Replace("<Subject>", Signature(assertion.ToString()) + "<Subject>");

        // Parsing rejects the result if any substituted value (issuer, name, attributes) makes the
        // XML malformed.
        return XDocument.Parse(assertion.ToString()); ;
    }

    /// <summary>
    /// Maps a certificate extension to a card type label. A missing extension, an empty one, a
    /// length other than 3 bytes, or an unknown code all give "CPX".
    /// </summary>
    private string GetCardType(X509Certificate2 certificate)
    {
        byte[] oidValue = GetExtensionByOidValue(certificate, "1.2.250.1.71.1.2.2")?
            .RawData;

        if (oidValue == null || oidValue.Length == 0)
            return "CPX"; //UNKNOWN

        if (oidValue.Length != 3)
            return "CPX"; //UNKNOWN

        // Only the third byte carries the card code. The first two bytes are not checked.
        short codeCard = oidValue[2];

        var typeCard = TranslateCardType(codeCard);
        return typeCard ?? "CPX";
    }

    private X509Extension GetExtensionByOidValue(X509Certificate2 certificat, string oidValue)
    {
        X509Extension result = null;
        // If the extension appears several times, the last match wins.
        foreach (X509Extension extension in certificat.Extensions)
        {
            if (extension.Oid?.Value == oidValue)
                result = extension;
        }

        return result;
    }

    /// <summary>
    /// Returns null for any code other than 0 to 3, and GetCardType turns that into "CPX".
    /// </summary>
    private string TranslateCardType(short codeCard)
    {
        string result = null;
        switch (codeCard)
        {
            case 0:
                result = "CPS";
                break;
            case 1:
                result = "CPF";
                break;
            case 2:
                result = "CDE-CPE";
                break;
            case 3:
                result = "CPA";
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns the Signature element text. Build() inserts it just before Subject, so it comes
    /// after Issuer.
    /// </summary>
    private string Signature(String assertion)
    {
        var SHA = SHA256.Create();
        string hash = Convert.ToBase64String(SHA.ComputeHash(Encoding.UTF8.GetBytes(assertion)));

        // This relies on ID being the first attribute and on it being followed directly by
        // IssueInstant, as in AssertionBase.
        int indexBegId = assertion.IndexOf("ID=\"") + 4;//4 pour la longueur de ID="
        string Id = assertion.Substring(indexBegId, assertion.IndexOf("\" IssueInstant") - indexBegId);

        //SignedInfo inséré dans la signature
        StringBuilder signedinfoNoC14N = new StringBuilder(SignedinfoBase);

        // Two SignedInfo forms carry the same values. This one is embedded in the output, while
        // the canonical form with explicit namespace and end tags is the one passed to Sign.
        signedinfoNoC14N.Replace("$SignatureAlgo$", _signatureProvider.SignatureAlgorithm);
        signedinfoNoC14N.Replace("$URI$", "#" + Id);//exemple : "#yyz151293700770883"
        signedinfoNoC14N.Replace("$DigestValue$", hash);

        //SignedInfo en C14N, utilisé pour le calcul de la valeur de signature
        StringBuilder signedinfo = new StringBuilder(C14NsignedinfoBase);

        signedinfo.Replace("$SignatureAlgo$", _signatureProvider.SignatureAlgorithm);
        signedinfo.Replace("$URI$", "#" + Id);//exemple : "#yyz151293700770883"
        signedinfo.Replace("$DigestValue$", hash);

        StringBuilder signature = new StringBuilder(SignatureBase);
        signature.Replace("$SignedInfo$", signedinfoNoC14N.ToString());
        // The provider signs the canonical SignedInfo text, and the embedded SignedInfo must stay
        // equivalent to it after canonicalisation.
        signature.Replace("$SignatureValue$", _signatureProvider.Sign(signedinfo.ToString()));
        signature.Replace("$KeyInfo$", _signatureProvider.KeyInfoContent());

        return signature.ToString();
    }
}
