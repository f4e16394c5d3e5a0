/*
 * Signs text with the private key on a CPS smart card through a Cryptoki session, and exposes the
 * card's signing certificate for XML signature key info. Initialize must succeed before Sign or
 * KeyInfoContent are called. It checks that the reader holds a CPS, finds the matching slot, opens
 * a session, logs in with the practitioner PIN when needed, then loads the certificate. Sign
 * reuses that session to find the key by label and returns a Base64 signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using LannoTix.Core.Helpers.Billing.Assertions.cryptoki;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Models.Billing.USB;

namespace LannoTix.Core.Services.Billing
{
    /// <summary>
    /// This class implements the signature service
    /// </summary>
    internal class SignatureService : ISignatureProvider
    {
        /// <summary>
        /// Reader details supplied by the caller; its card type, device name and PIN drive
        /// Initialize.
        /// </summary>
        private readonly CardReaderInfo _cpsReaderInfo;
        /// <summary>
        /// Opened by Initialize, replaced by TryGenerateCertificate when its state is Ko, and used
        /// by Sign without a further check.
        /// </summary>
        private Session _session;
        /// <summary>
        /// Cached certificate; once set, TryGenerateCertificate returns early without reading the
        /// card until a Ko session clears it.
        /// </summary>
        private X509Certificate2 _certificatSignature;
        /// <summary>
        /// Kept so TryGenerateCertificate can reopen a session on the same slot.
        /// </summary>
        private Slot _slot;

        /// <summary>
        /// Set by each failed step and never cleared, so it can still hold an earlier message after
        /// a later success.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cpsReaderInfo">the card reader</param>
        public SignatureService(CardReaderInfo cpsReaderInfo)
        {
            _cpsReaderInfo = cpsReaderInfo;
        }

        /// <summary>
        /// Sign the dataToSign string
        /// </summary>
        /// <param name="dataToSign">The data to sign</param>
        /// <returns>The signed string</returns>
        public string Sign(string dataToSign)
        {
            // Matches objects by class and by the private signing key label; the key is looked up
            // again on every call.
            var signAttributes = new[]
            {
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Class, BitConverter.GetBytes(3u)),
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Label, Encoding.UTF8.GetBytes("CPS_PRIV_SIG"))
            };
            var privateKeyEnum = new CryptokiObjectEnumerator(_session, signAttributes);
            // Takes the first match, and the enumerator is closed before the key handle is used.
            var privateKey = privateKeyEnum.GetObjects(2u)[0];
            privateKeyEnum.Close();
            var cryptokiKey = new CryptokiKey(privateKey.Handle);
            // The mechanism does the SHA-256 hashing itself, so the raw UTF-8 bytes of the whole
            // string are passed from offset 0; for example "abc" gives 3 bytes.
            var mechanism = new Mechanism(MechanismType.SHA256_RSA_PKCS);
            var cryptokiSign = new CryptokiSign(_session, mechanism, cryptokiKey);
            var dataByte = Encoding.UTF8.GetBytes(dataToSign);
            var signature = Convert.ToBase64String(cryptokiSign.Sign(dataByte, 0, dataByte.Length));
            return signature;
        }

        /// <summary>
        /// The signing certificat
        /// </summary>
        public X509Certificate2 Certificate => _certificatSignature;

        /// <summary>
        /// Initialize the signature service
        /// </summary>
        /// <returns>True when success</returns>
        public bool Initialize()
        {
            // PIN check 
            if (_cpsReaderInfo.CardType != CardType.CPS)
            {
                // No CPS in the reader
                ErrorMessage = "Lecteur vide ou CPS verrouillée";
                return false;
            }
            // Only slots with a token present are listed, and the one used is the slot whose
            // description equals the reader's device name.
            List<Slot> slots = Cryptoki.Instance.GetSlotList(true);
            _slot = slots.FirstOrDefault(x => x.Info.Description.Equals(_cpsReaderInfo.DeviceName));
            if (_slot == null)
            {
                ErrorMessage = "Slot CPS invalide";
                return false;
            }
            // The session state decides the next step: Ko fails at once, PinInactif needs a login,
            // and any other state goes straight to loading the certificate.
            _session = _slot.OpenSession(Session.SessionFlag.ReadWrite);
            switch (_session.Etat)
            {
                case SessionStatus.Ko:
                    _certificatSignature = null;
                    ErrorMessage = "Session CPS invalide";
                    return false;

                case SessionStatus.PinInactif:
                    // A null or empty PIN fails without trying a login.
                    string pin = _cpsReaderInfo.CodePraticien;
                    if (string.IsNullOrEmpty(pin))
                    {
                        ErrorMessage = "CPS verrouillée";
                        return false;
                    }

                    try
                    {
                        // A rejected login surfaces as a CryptokiException, whose message is
                        // appended to the error text.
                        _session.Login(Session.UserType.User, pin);
                    }
                    catch (CryptokiException ex)
                    {
                        _certificatSignature = null;
                        ErrorMessage = "Erreur lors de la signature CPS : " + ex.Message;
                        return false;
                    }
                    break;
            }
            return TryGenerateCertificate();
        }

        /// <summary>
        /// Try to generate certificate
        /// </summary>
        /// <returns>True when success</returns>
        private bool TryGenerateCertificate()
        {
            if (_session == null)
            {
                ErrorMessage = "Session CPS vide";
                return false;
            }
            switch (_session.Etat)
            {
                case SessionStatus.Ko:
                    try
                    {
                        // A Ko session is replaced by a new read-write one on the stored slot, and
                        // the cached certificate is dropped so it is read again.
                        _session = _slot.OpenSession(Session.SessionFlag.ReadWrite);
                    }
                    catch (CryptokiException ex)
                    {
                        ErrorMessage = "CPS absente : " + ex;
                        return false;
                    }
                    _certificatSignature = null;
                    break;
            }

            if (_certificatSignature != null)
            {
                return true;
            }

            // Parcours des objets
            var certificateecAttributes = new[]
            {
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Class, BitConverter.GetBytes(1u)),
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Token, BitConverter.GetBytes(true)),
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Private, BitConverter.GetBytes(false)),
                new CryptokiAttribute(CryptokiAttribute.CryptokiType.Label, Encoding.UTF8.GetBytes("Certificat de Signature CPS"))
            };
            // Selects a token object of the given class that is not private and carries the CPS
            // signing certificate label.
            var certificatesEnum = new CryptokiObjectEnumerator(_session, certificateecAttributes);
            var certificates = certificatesEnum.GetObjects(2u);
            certificatesEnum.Close();
            // The Value attribute of the first match holds the certificate bytes given to
            // X509Certificate2.
            var certificate = certificates[0].GetAttribute(CryptokiAttribute.CryptokiType.Value);
            _certificatSignature = new X509Certificate2(certificate.Value);
            return true;
        }

        /// <summary>
        /// Get the Key Info
        /// </summary>
        /// <returns>The key info</returns>
        public string KeyInfoContent()
        {
            // Wraps the Base64 of the certificate's raw bytes, giving
            // "<X509Data><X509Certificate>Base64 text</X509Certificate></X509Data>", and needs the
            // certificate that Initialize loaded.
            var keyInfoContent = new StringBuilder("<X509Data><X509Certificate>");
            keyInfoContent.Append(Convert.ToBase64String(_certificatSignature.RawData));
            keyInfoContent.Append("</X509Certificate></X509Data>");
            return keyInfoContent.ToString();
        }

        /// <summary>
        /// Get the Signature algorithm
        /// </summary>
        public string SignatureAlgorithm => "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    }
}
