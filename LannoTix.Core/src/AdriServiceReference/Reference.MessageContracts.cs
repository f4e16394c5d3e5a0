namespace AdriServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class acquerirLesDroitsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xs" +
            "d")]
        public AdriServiceReference.SecurityHeaderType Security;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:siram:lps:ctxlps")]
        public AdriServiceReference.ContexteLPS ContexteLPS;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
        public AdriServiceReference.AttributedURIType MessageID;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:siram:bam:ctxbam")]
        public AdriServiceReference.ContexteBAM ContexteBAM;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ir:se_req_adr", Order=0)]
        public AdriServiceReference.Requete_SE_REQ_ADR Requete;
        
        public acquerirLesDroitsRequest() {
        }
        
        public acquerirLesDroitsRequest(AdriServiceReference.SecurityHeaderType Security, AdriServiceReference.ContexteLPS ContexteLPS, AdriServiceReference.AttributedURIType MessageID, AdriServiceReference.ContexteBAM ContexteBAM, AdriServiceReference.Requete_SE_REQ_ADR Requete) {
            this.Security = Security;
            this.ContexteLPS = ContexteLPS;
            this.MessageID = MessageID;
            this.ContexteBAM = ContexteBAM;
            this.Requete = Requete;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class acquerirLesDroitsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:ir:se_info_adr", Order=0)]
        public AdriServiceReference.Reponse_SE_INFO_ADR Reponse;
        
        public acquerirLesDroitsResponse() {
        }
        
        public acquerirLesDroitsResponse(AdriServiceReference.Reponse_SE_INFO_ADR Reponse) {
            this.Reponse = Reponse;
        }
    }
}
