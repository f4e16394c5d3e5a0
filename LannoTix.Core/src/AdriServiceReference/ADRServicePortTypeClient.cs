#pragma warning disable 1591

namespace AdriServiceReference {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    public class ADRServicePortTypeClient : System.ServiceModel.ClientBase<AdriServiceReference.ADRServicePortType>, AdriServiceReference.ADRServicePortType {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ADRServicePortTypeClient"/> class.
        /// </summary>
        public ADRServicePortTypeClient() : 
                base(ADRServicePortTypeClient.GetDefaultBinding(), ADRServicePortTypeClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.ADRSOAP.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ADRServicePortTypeClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        public ADRServicePortTypeClient(EndpointConfiguration endpointConfiguration) : 
                base(ADRServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), ADRServicePortTypeClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ADRServicePortTypeClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public ADRServicePortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(ADRServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ADRServicePortTypeClient"/> class.
        /// </summary>
        /// <param name="endpointConfiguration">The endpoint configuration.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public ADRServicePortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(ADRServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ADRServicePortTypeClient"/> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public ADRServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<AdriServiceReference.acquerirLesDroitsResponse> AdriServiceReference.ADRServicePortType.acquerirLesDroitsAsync(AdriServiceReference.acquerirLesDroitsRequest request) {
            return base.Channel.acquerirLesDroitsAsync(request);
        }
        
        /// <summary>
        /// acquerirLesDroits: builds the request from the given headers and body and sends it.
        /// </summary>
        public System.Threading.Tasks.Task<AdriServiceReference.acquerirLesDroitsResponse> acquerirLesDroitsAsync(AdriServiceReference.SecurityHeaderType Security, AdriServiceReference.ContexteLPS ContexteLPS, AdriServiceReference.AttributedURIType MessageID, AdriServiceReference.ContexteBAM ContexteBAM, AdriServiceReference.Requete_SE_REQ_ADR Requete) {
            AdriServiceReference.acquerirLesDroitsRequest inValue = new AdriServiceReference.acquerirLesDroitsRequest();
            inValue.Security = Security;
            inValue.ContexteLPS = ContexteLPS;
            inValue.MessageID = MessageID;
            inValue.ContexteBAM = ContexteBAM;
            inValue.Requete = Requete;
            return ((AdriServiceReference.ADRServicePortType)(this)).acquerirLesDroitsAsync(inValue);
        }
        
        /// <summary>Async OpenAsync</summary>
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ADRSOAP)) {
                System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
                System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
                textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
                result.Elements.Add(textBindingElement);
                System.ServiceModel.Channels.HttpsTransportBindingElement httpsBindingElement = new System.ServiceModel.Channels.HttpsTransportBindingElement();
                httpsBindingElement.AllowCookies = true;
                httpsBindingElement.MaxBufferSize = int.MaxValue;
                httpsBindingElement.MaxReceivedMessageSize = 2147483647;
                result.Elements.Add(httpsBindingElement);
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.ADRSOAP)) {
                return new System.ServiceModel.EndpointAddress("https://qualiflps.services-ps.ameli.fr/lps");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return ADRServicePortTypeClient.GetBindingForEndpoint(EndpointConfiguration.ADRSOAP);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return ADRServicePortTypeClient.GetEndpointAddress(EndpointConfiguration.ADRSOAP);
        }
        
        public enum EndpointConfiguration {
            
            ADRSOAP,
        }
    }
}
