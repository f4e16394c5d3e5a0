using System.CodeDom.Compiler;
namespace AdriServiceReference
{
	using System;
	using System.ServiceModel;
	using System.Threading.Tasks;
	
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
	[ServiceContractAttribute(Namespace="urn:service.web.WD.cnamts.fr", ConfigurationName="AdriServiceReference.ADRServicePortType")]
	public interface ADRServicePortType
	{
		[OperationContractAttribute(Action="urn:adr:1.1.0:acquerirLesDroits", ReplyAction="*")]
		[XmlSerializerFormatAttribute(SupportFaults=true)]
		Task<acquerirLesDroitsResponse> acquerirLesDroitsAsync(acquerirLesDroitsRequest request);
	}
}
