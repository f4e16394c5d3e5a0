/*
 * Parses a SOAP 1.2 fault into flat strings: the siram Erreur element gives Detail and its code,
 * severite and messageID attributes, while the SOAP Reason text and Subcode value fill Reason and
 * SubCode.
 */
using System.Xml;

namespace LannoTix.Core.Models.Billing.TLSi;

public class TLSiError
{
	public string SubCode { get; }
	public string Code { get; }
	public string Reason { get; }
	public string Detail { get; }
	public string Severity { get; }
	public string MessageId { get; }

	/// <summary>
	/// Constructor
	/// </summary>
	public TLSiError(string xml)
	{
		XmlDocument doc = new XmlDocument();
		// LoadXml throws on malformed XML, so construction fails instead of yielding empty fields.
		doc.LoadXml(xml);

		XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);
		nsManager.AddNamespace("siram", "urn:siram");
		nsManager.AddNamespace("soap", "http://www.w3.org/2003/05/soap-envelope");

		// A missing element or attribute leaves the matching property null rather than throwing.
		XmlNode erreurNode = doc.SelectSingleNode("//siram:Erreur", nsManager);
		Detail = erreurNode?.InnerText;
		Code = erreurNode?.Attributes?["code"]?.Value;
		Severity = erreurNode?.Attributes?["severite"]?.Value;
		MessageId = erreurNode?.Attributes?["messageID"]?.Value;

		Reason = GetValue(doc, nsManager, "//soap:Reason/soap:Text");
		SubCode = GetValue(doc, nsManager, "//soap:Code/soap:Subcode/soap:Value");
	}

	private static string GetValue(XmlDocument doc, XmlNamespaceManager nsManager, string path)
	{
		XmlNode node = doc.SelectSingleNode(path, nsManager);

		return node?.InnerText;
	}
}
