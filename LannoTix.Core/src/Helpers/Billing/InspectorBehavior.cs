/*
 * Acts as a WCF endpoint behavior that adds itself as a client message inspector, so one instance
 * sees every request and reply on that endpoint. Before sending, it rewrites the SOAP text: it
 * swaps the "none" addressing namespace for WS-Addressing 1.0, adds Nature/Version attributes to
 * the ContexteLPS and ContexteBAM headers, and appends each built assertion inside the WS-Security
 * header. It keeps the text of the last request and reply, and for a fault reply it parses a
 * TLSiError.
 */
using System;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.ServiceModel.Channels;
using LannoTix.Core.Models.Billing.TLSi;
using System.Linq;

namespace LannoTix.Core.Helpers.Billing
{
    internal class InspectorBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly AssertionBuilder[] _assertions;

        public string RequestMessage { get; private set; }
        public string ResponseMessage { get; private set; }
        public bool IsSuccess { get; private set; }
        public TLSiError ErrorInfo { get; private set; }

        public InspectorBehavior(AssertionBuilder[] assertions)
        {
            _assertions = assertions;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // nothing to do
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ClientMessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // nothing to do
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            // nothing to do
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // A SOAP fault marks the call as failed, and its text is parsed into ErrorInfo.
            IsSuccess = !reply.IsFault;
            ResponseMessage = reply.ToString();
            if (!IsSuccess)
            {
                ErrorInfo = new TLSiError(ResponseMessage);
            }
        }

        public object BeforeSendRequest(ref Message request, System.ServiceModel.IClientChannel channel)
        {
            // These edits work on the serialized text, so they rely on the exact prefix "h:" and
            // the exact namespace string in the outgoing message.
            var xml = XDocument.Parse(request.ToString()
                .Replace("http://schemas.microsoft.com/ws/2005/05/addressing/none",
                    "http://www.w3.org/2005/08/addressing")
                .Replace("<h:ContexteLPS", "<h:ContexteLPS Nature=\"CTXLPS\" Version=\"1.0\"")
                .Replace("<h:ContexteBAM", "<h:ContexteBAM Nature=\"CTXBAM\" Version=\"1.0\"")
                );

            XNamespace wss = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

            // First throws InvalidOperationException if the envelope has no wsse:Security element.
            XElement security = xml.Descendants(wss + "Security").First();

            // Skips the loop when the builder array is null or empty. Each builder's root element
            // is appended in array order.
            if (_assertions?.Any() == true)
            {
                foreach (AssertionBuilder builder in _assertions)
                {
                    XElement xelement = builder.Build().Root;
                    security.Add(xelement);
                }
            }

            
            // The edited document is saved without formatting and the stream rewound so a new
            // Message can be read from the start. Int32.MaxValue lifts the header size limit.
            var ms = new MemoryStream();
            xml.Save(ms, SaveOptions.DisableFormatting);
            ms.Position = 0;
            var reader = XmlReader.Create(ms);
            request = Message.CreateMessage(reader, Int32.MaxValue, request.Version);
            RequestMessage = request.ToString();
            // No correlation state is needed, because AfterReceiveReply does not use it.
            return null;
        }
    }
}
