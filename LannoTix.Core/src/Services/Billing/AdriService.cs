/*
 * Builds and sends a signed rights-acquisition SOAP request for one beneficiary. Get turns the
 * practitioner info and request info into two payloads, a context block and a request body, which
 * share one UTC timestamp, one birth date and the insured NIR, then hands them to SendRequest.
 * SendRequest adds a software context and a fresh message id, sets up signing through a CPS card
 * reader, attaches a SAML attribute builder through an inspector behavior, and calls the service.
 * The outcome is left in IsSuccess and ErrorMessage, and null is returned when signing setup fails
 * or a caught communication error occurs.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Helpers;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Models.Billing.FSVData.Physicians;
using LannoTix.Core.Models.Billing.TLSi;

// ReSharper disable once CheckNamespace
namespace LannoTix.Core.Services.Billing;

internal class AdriService
{
    #region Properties

    /// <summary>
    /// Assigned only after the service call returns, so a signing failure or a caught exception
    /// leaves it at its previous value, false on a new instance.
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Holds a French message after a signing, fault, network or communication failure; after a
    /// completed call it takes the inspector's error detail, which may be null.
    /// </summary>
    public string ErrorMessage { get; set; }

    #endregion
    
    #region Constants
    
    private static readonly string TestUrl = "https://qualiflps.services-ps.ameli.fr/lps";
    private static readonly string ProductionUrl = "https://services-ps.ameli.fr/lps";
    private static readonly string NumeroAutorisation = "<AUTHORIZATION_NUMBER>";

    #endregion

    #region Methods

    /// <summary>
    /// Get rights form
    /// </summary>
    /// <param name="infoPS"></param>
    /// <param name="requestInfo"></param>
    /// <returns>Response from ADRi service</returns>
    internal Task<AdriServiceReference.acquerirLesDroitsResponse> Get(InfoPS infoPS, ADRiRequestInfo requestInfo)
    {
        // One UTC instant is taken once and reused for both context timestamps and the request's
        // reference date, so every part of the message carries the same time.
        var now = MobileUnity.Resolve<IDateTimeService>().Now.ToUniversalTime();
        // ISO date form: 7 March 1980 becomes 1980-03-07. The same string goes into both the
        // context block and the request body.
        string birthDate = requestInfo.BirthDate.ToString("yyyy-MM-dd");

        // The context block names the insured person by NIR and key and the beneficiary by birth
        // date and birth rank; the sender is the practitioner's national identification number.
        AdriServiceReference.ContexteBAM contexteBam = new AdriServiceReference.ContexteBAM
        {
            COUVERTURE = new AdriServiceReference.Couverture()
            {
                ASSURE = new AdriServiceReference.Assure
                {
                    Id = new AdriServiceReference.NIR()
                    {
                        Num = requestInfo.AssureNir,
                        Cle = requestInfo.AssureCleNir
                    }
                },
                BENEFICIAIRE = new AdriServiceReference.Beneficiaire
                {
                    DateNai = birthDate,
                    Rang = requestInfo.RangNaissance.ToString()
                }
            },
            Temps = now,
            Emetteur = infoPS.TitulairePS.NumeroIdentificationNational,
            Id = "00000000-0000-0000-0000-000000000000"
        };

        // The request body carries the beneficiary's own NIR and key plus the insured NIR, so a
        // beneficiary who is not the insured carries two different numbers.
        var requeteSeReqAdr = new AdriServiceReference.Requete_SE_REQ_ADR()
        {
            BeneficiaireDeSoins = new AdriServiceReference.BeneficiaireDeSoins_SE_REQ_ADR
            {
                NIRcertifie = new AdriServiceReference.Matricule_SE_REQ_ADR
                {
                    Num = requestInfo.BeneficiaireNir,
                    Cle = requestInfo.BeneficiaireCleNir
                },
                DatedeNaissance = birthDate,
                SituationAdministrativeAMO = new AdriServiceReference.SituationAdministrativeAMO_SE_REQ_ADR
                {
                    RangdeNaissance = requestInfo.RangNaissance.ToString()
                },
                Assure = new AdriServiceReference.Assure_SE_REQ_ADR
                {
                    NIRassure = new AdriServiceReference.Matricule_SE_REQ_ADR
                    {
                        Num = requestInfo.AssureNir,
                        Cle = requestInfo.AssureCleNir
                    }
                }
            },
            DatedeReference = now
        };

        // Not awaited here; the caller awaits the returned task, whose result is null on the
        // failure paths of SendRequest.
        return SendRequest(infoPS, now, contexteBam, requeteSeReqAdr);
    }

    private async Task<AdriServiceReference.acquerirLesDroitsResponse> SendRequest(
        InfoPS infoPS,
        DateTime now,
        AdriServiceReference.ContexteBAM contexteBam,
        AdriServiceReference.Requete_SE_REQ_ADR requeteSeReqAdr)
    {
        // An empty security header object is passed to the call; this method sets none of its
        // fields.
        AdriServiceReference.SecurityHeaderType headerType = new AdriServiceReference.SecurityHeaderType();
        // Describes the calling software; IDAM carries the authorization number with the reference
        // value R set to 4.
        AdriServiceReference.ContexteLPS contexteLps = new AdriServiceReference.ContexteLPS
        {
            LPS = new AdriServiceReference.LOGICIEL
            {
                Nom = "AGENDAPRO",
                Version = "1.0",
                Instance = "00000000-0000-0000-0000-000000000000",
                IDAM = new AdriServiceReference.IdentiteStringRef
                {
                    R = "4",
                    Value = NumeroAutorisation
                }
            },
            Emetteur = infoPS.TitulairePS.NumeroIdentificationNational,
            Temps = now,
            Id = "00000000-0000-0000-0000-000000000000"
        };
        // Created on every call, so no two requests share a message id.
        var messageId = CreateMessageID();

        // Signing is set up from the first reader whose card type is CPS.
        var signatureServices = new SignatureService(MobileUnity.Resolve<IUsbMonitor>().CardReaderInfos.FirstOrDefault(x => x.CardType == LannoTix.Core.Models.Billing.USB.CardType.CPS));
        // If initialization fails nothing is sent: ErrorMessage gets the signing error, null is
        // returned and IsSuccess keeps its previous value.
        if (!signatureServices.Initialize())
        {
            ErrorMessage = "Erreur de signature CPS : " + signatureServices.ErrorMessage;
            return null;
        }
        var factory = new AssertionBuilder(signatureServices);
        // The specialty code and activity sector of the selected situation become SAML attributes
        // before the builder is handed to the inspector.
        AddAttribute(factory, "CodeSpecialite", infoPS.SelectedSituationPS.CodeSpecialite.ToString());
        AddAttribute(factory, "secteurActivite", infoPS.SelectedSituationPS.SecteurActivite.ToString());

        AdriServiceReference.ADRServicePortTypeClient client = new AdriServiceReference.ADRServicePortTypeClient(AdriServiceReference.ADRServicePortTypeClient.EndpointConfiguration.ADRSOAP);

        // The inspector owns the builder and records success and error info from the exchange,
        // which are read back after the call or in the fault handler.
        var inspectorBehavior = new InspectorBehavior(new[] { factory });
        // ADRI_URL points the request at another endpoint (a local stand-in for runs and tests).
        client.Endpoint.Address = new EndpointAddress(Environment.GetEnvironmentVariable("ADRI_URL") ?? TestUrl);

        try
        {
            // Added before the first call, since WCF applies endpoint behaviors when the channel
            // is built.
            client.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
            var response = await client.acquerirLesDroitsAsync(headerType, contexteLps, messageId, contexteBam, requeteSeReqAdr);
            // Success is read from the inspector, not from the response object.
            IsSuccess = inspectorBehavior.IsSuccess;
            ErrorMessage = inspectorBehavior.ErrorInfo?.Detail;
            return response;
        }
        catch (FaultException ex)
        {
            // FaultException derives from CommunicationException, so it must be caught before the
            // general handler below. When the inspector captured error info, the logged exception
            // wraps the original with a message such as "Erreur du service ADRi : sub:code
            // detail".
            Exception exception = ex;
            if (!inspectorBehavior.IsSuccess && inspectorBehavior.ErrorInfo != null)
            {
                var errorInfo = inspectorBehavior.ErrorInfo;
                ErrorMessage = $"Erreur du service ADRi : {errorInfo.SubCode}:{errorInfo.Code} {errorInfo.Detail}";
                exception = new Exception(ErrorMessage, ex);
            }

            // After logging, control falls through to return null.
            await LogHelper.ReportErrorOrSave(exception);
        }
        catch (System.Net.WebException webEx)
        {
            ErrorMessage = "Erreur réseau : " + webEx.Message;
            await LogHelper.ReportErrorOrSave(webEx);
        }
        catch (CommunicationException commEx)
        {
            // Catches the remaining WCF communication failures not handled above.
            ErrorMessage = "Erreur de communication : " + commEx.Message;
            await LogHelper.ReportErrorOrSave(commEx);
        }

        return null;
    }

    private static void AddAttribute(AssertionBuilder factory, string name, string value)
    {
        // The builder receives a new attribute built by the constructor from this name and value.
        var samlAttribute = new Helpers.Billing.Assertions.saml.SamlAttribute
        {
            Name = name,
            Value = value
        };
        factory.AttributeStatement.addAttribute(new Helpers.Billing.Assertions.saml.SamlAttribute(samlAttribute.Name, samlAttribute.Value));
    }

    private static AdriServiceReference.AttributedURIType CreateMessageID()
    {
        // The default Guid format gives "uuid:" followed by 36 characters, such as
        // uuid:3f2504e0-4f89-11d3-9a0c-0305e82c3301.
        return new AdriServiceReference.AttributedURIType
        {
            Value = "uuid:" + Guid.NewGuid()
        };
    }

    #endregion
}
