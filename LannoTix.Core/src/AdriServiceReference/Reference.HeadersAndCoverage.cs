/*
 * XmlSerializer maps these classes to and from XML in several namespaces: a WS-Security header
 * whose content stays as raw elements, a WS-Addressing URI value, and context blocks that nest
 * coverage, identifiers, software identity, complementary-organisation contracts with rights
 * periods, and declared work-accident data. Each class is only fields behind get/set properties,
 * so its behaviour comes entirely from the serialization attributes. Parents hold children by
 * reference, as in ContexteBAM to Couverture to Assure to NIR, and a null child or string is left
 * out of the output. Element order, element names, namespaces and Specified flags decide what is
 * written, so any change must keep them consistent with the schema the messages follow.
 */
namespace AdriServiceReference
{
    /// <summary>
    /// The XmlType namespace is the WS-Security secext one, so this header's element is qualified
    /// by it. DebuggerStepThrough, here and on every class below, makes the debugger step over
    /// these accessors instead of into them.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0" +
        ".xsd")]
    public class SecurityHeaderType {
        
        /// <summary>
        /// Holds the header's children as untyped XmlElement nodes; a null or empty array writes no
        /// children at all.
        /// </summary>
        private System.Xml.XmlElement[] anyField;
        
        /// <summary>
        /// XmlAnyElement with no name collects every child element the serializer meets into this
        /// array, in document order, and writes them back unchanged. Nothing inside the header is
        /// given a typed member, so callers must build or inspect the XmlElement nodes themselves.
        /// </summary>
        [System.Xml.Serialization.XmlAnyElementAttribute(Order=0)]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }
    
    /// <summary>
    /// Num and Cle plus an optional certification date; Beneficiaire holds this type, while Assure
    /// uses the plainer NIR, which has no date.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class NIRCertifie {
        
        private string numField;
        
        private string cleField;
        
        private System.DateTime dateCertificationField;
        
        /// <summary>
        /// Starts false, so a new object leaves DateCertification out of the output even after a
        /// date is assigned; DateCertificationSpecified must also be set to true for the date to be
        /// sent.
        /// </summary>
        private bool dateCertificationFieldSpecified;
        
        /// <summary>
        /// Order 0, 1 and 2 fix the output sequence Num, Cle, DateCertification. XmlSerializer
        /// requires Order on every element member of a type once any member uses it, so a new
        /// element must also get an Order, normally the next number.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Num {
            get {
                return this.numField;
            }
            set {
                this.numField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Cle {
            get {
                return this.cleField;
            }
            set {
                this.cleField = value;
            }
        }
        
        /// <summary>
        /// DataType date writes an xs:date, so only the date part of the DateTime goes out and the
        /// time of day is dropped; a value read back has its time at midnight.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=2)]
        public System.DateTime DateCertification {
            get {
                return this.dateCertificationField;
            }
            set {
                this.dateCertificationField = value;
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps the flag itself off the wire. By XmlSerializer's Specified naming
        /// convention it decides whether DateCertification is written, and it is set to true on
        /// read when the element is present, which lets callers tell a missing date from
        /// default(DateTime).
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateCertificationSpecified {
            get {
                return this.dateCertificationFieldSpecified;
            }
            set {
                this.dateCertificationFieldSpecified = value;
            }
        }
    }
    
    /// <summary>
    /// Beneficiary block of a Couverture: a certified identifier, then three strings. It is the
    /// only class here that references NIRCertifie.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class Beneficiaire {
        
        private NIRCertifie nirField;
        
        /// <summary>
        /// Kept as a string rather than a DateTime, so the text is passed through without date
        /// parsing or formatting; its format is whatever the caller puts in.
        /// </summary>
        private string dateNaiField;
        
        private string rangField;
        
        private string porteurField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public NIRCertifie Nir {
            get {
                return this.nirField;
            }
            set {
                this.nirField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DateNai {
            get {
                return this.dateNaiField;
            }
            set {
                this.dateNaiField = value;
            }
        }
        
        /// <summary>
        /// The xs:integer value is bound to a string property, so it is carried as text rather than
        /// as an int or long and is not limited to a .NET integer range.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=2)]
        public string Rang {
            get {
                return this.rangField;
            }
            set {
                this.rangField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Porteur {
            get {
                return this.porteurField;
            }
            set {
                this.porteurField = value;
            }
        }
    }
    
    /// <summary>
    /// Bare Num and Cle pair used as Assure.Id. Unlike NIRCertifie it has no value-type member and
    /// therefore no Specified flag, so every non-null string is written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class NIR {
        
        private string numField;
        
        private string cleField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Num {
            get {
                return this.numField;
            }
            set {
                this.numField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Cle {
            get {
                return this.cleField;
            }
            set {
                this.cleField = value;
            }
        }
    }
    
    /// <summary>
    /// Wraps one NIR under an Id element. If Id is null while the Assure object itself is set, an
    /// empty Assure element is still written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class Assure {
        
        private NIR idField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public NIR Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    /// <summary>
    /// Coverage block of ContexteBAM: three code strings, followed by the insured person and then
    /// the beneficiary.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class Couverture {
        
        private string grandRegimeField;
        
        private string organismeField;
        
        private string codeCentreField;
        
        /// <summary>
        /// No ElementName is given, so the property names ASSURE and BENEFICIAIRE become the XML
        /// element names verbatim; renaming either property in C# changes the element name the
        /// other side reads.
        /// </summary>
        private Assure aSSUREField;
        
        private Beneficiaire bENEFICIAIREField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string GrandRegime {
            get {
                return this.grandRegimeField;
            }
            set {
                this.grandRegimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Organisme {
            get {
                return this.organismeField;
            }
            set {
                this.organismeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CodeCentre {
            get {
                return this.codeCentreField;
            }
            set {
                this.codeCentreField = value;
            }
        }
        
        /// <summary>
        /// Order 3 then 4 puts the Assure element before the Beneficiaire element; swapping the
        /// numbers swaps them in the output.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public Assure ASSURE {
            get {
                return this.aSSUREField;
            }
            set {
                this.aSSUREField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public Beneficiaire BENEFICIAIRE {
            get {
                return this.bENEFICIAIREField;
            }
            set {
                this.bENEFICIAIREField = value;
            }
        }
    }
    
    /// <summary>
    /// Context header in the bam namespace: Id, Temps, Emetteur, an optional DateRef and a
    /// Couverture as child elements, with Nature and Version as attributes on the element itself.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:bam:ctxbam")]
    public class ContexteBAM {
        
        private string idField;
        
        /// <summary>
        /// Temps has neither a Specified flag nor a DataType, so it is always written as a full
        /// xs:dateTime including time of day, even when it was never set.
        /// </summary>
        private System.DateTime tempsField;
        
        private string emetteurField;
        
        private System.DateTime dateRefField;
        
        /// <summary>
        /// Same gating as DateCertification: DateRef is only written when DateRefSpecified is true,
        /// and reading sets this flag when the element is present.
        /// </summary>
        private bool dateRefFieldSpecified;
        
        private Couverture cOUVERTUREField;
        
        private string natureField;
        
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime Temps {
            get {
                return this.tempsField;
            }
            set {
                this.tempsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Emetteur {
            get {
                return this.emetteurField;
            }
            set {
                this.emetteurField = value;
            }
        }
        
        /// <summary>
        /// No DataType is set, so unlike the dates in NIRCertifie this one is written as
        /// xs:dateTime with its time of day kept.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public System.DateTime DateRef {
            get {
                return this.dateRefField;
            }
            set {
                this.dateRefField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateRefSpecified {
            get {
                return this.dateRefFieldSpecified;
            }
            set {
                this.dateRefFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Order 4 places the coverage block last among the child elements, after DateRef whether
        /// or not DateRef is written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public Couverture COUVERTURE {
            get {
                return this.cOUVERTUREField;
            }
            set {
                this.cOUVERTUREField = value;
            }
        }
        
        /// <summary>
        /// XmlAttribute puts Nature and Version on the ContexteBAM element rather than as children.
        /// Attributes take no Order and sit outside the element sequence, and a null value leaves
        /// the attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Nature {
            get {
                return this.natureField;
            }
            set {
                this.natureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <summary>
    /// Single value in the WS-Addressing namespace, with no child elements or attributes of its
    /// own.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.w3.org/2005/08/addressing")]
    public class AttributedURIType {
        
        private string valueField;
        
        /// <summary>
        /// XmlText makes Value the element's text content; anyURI is the schema type declared for
        /// it, and the value is held as a plain string.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute(DataType="anyURI")]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    /// <summary>
    /// Text value with an R attribute beside it on the same element; LOGICIEL.IDAM is the member
    /// that uses it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:lps:ctxlps")]
    public class IdentiteStringRef {
        
        private string rField;
        
        private string valueField;
        
        /// <summary>
        /// R is written as an attribute and Value as text, so both go into one element; a null R
        /// leaves the attribute out but keeps the text.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string R {
            get {
                return this.rField;
            }
            set {
                this.rField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Software identity block of ContexteLPS: the IDAM reference, then Version, Instance and Nom
    /// as strings in that order.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:lps:ctxlps")]
    public class LOGICIEL {
        
        /// <summary>
        /// The element is named IDAM after the property, and its own content comes from
        /// IdentiteStringRef, an attribute plus text.
        /// </summary>
        private IdentiteStringRef iDAMField;
        
        private string versionField;
        
        private string instanceField;
        
        private string nomField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public IdentiteStringRef IDAM {
            get {
                return this.iDAMField;
            }
            set {
                this.iDAMField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Nom {
            get {
                return this.nomField;
            }
            set {
                this.nomField = value;
            }
        }
    }
    
    /// <summary>
    /// Same outline as ContexteBAM, with Id, Temps and Emetteur followed by a nested block and with
    /// Nature and Version as attributes, but in the lps namespace, carrying a LOGICIEL and with no
    /// optional date. The two classes share no base type, so a change to one is not carried over to
    /// the other.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:siram:lps:ctxlps")]
    public class ContexteLPS {
        
        private string idField;
        
        /// <summary>
        /// Always written as xs:dateTime, because there is no Specified flag to leave it out.
        /// </summary>
        private System.DateTime tempsField;
        
        private string emetteurField;
        
        private LOGICIEL lPSField;
        
        private string natureField;
        
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime Temps {
            get {
                return this.tempsField;
            }
            set {
                this.tempsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Emetteur {
            get {
                return this.emetteurField;
            }
            set {
                this.emetteurField = value;
            }
        }
        
        /// <summary>
        /// Element named LPS after the property even though its type is LOGICIEL; the property
        /// name, not the type name, decides the element name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public LOGICIEL LPS {
            get {
                return this.lPSField;
            }
            set {
                this.lPSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Nature {
            get {
                return this.natureField;
            }
            set {
                this.natureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <summary>
    /// Every class suffixed _SE_INFO_ADR is in the urn:ir:se_info_adr namespace. This one wraps a
    /// single code string and is held by ContratComplementaireEnGU_SE_INFO_ADR.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class GarantiesComplementairesEnGU_SE_INFO_ADR {
        
        private string codeGarantiesComplementairesenGUField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeGarantiesComplementairesenGU {
            get {
                return this.codeGarantiesComplementairesenGUField;
            }
            set {
                this.codeGarantiesComplementairesenGUField = value;
            }
        }
    }
    
    /// <summary>
    /// Rights period with two independent optional dates: each has its own Specified flag, so a
    /// period can be sent with only a start, only an end, both, or neither.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class PeriodesDeDroitsEnGU_SE_INFO_ADR {
        
        private System.DateTime datedeDebutdesdroitsGUField;
        
        /// <summary>
        /// Must be set to true for DatedeDebutdesdroitsGU to be written; it stays false after
        /// construction.
        /// </summary>
        private bool datedeDebutdesdroitsGUFieldSpecified;
        
        private System.DateTime datedeFindesdroitsGUField;
        
        private bool datedeFindesdroitsGUFieldSpecified;
        
        /// <summary>
        /// Written as xs:date, so any time of day on the DateTime is dropped in the output.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=0)]
        public System.DateTime DatedeDebutdesdroitsGU {
            get {
                return this.datedeDebutdesdroitsGUField;
            }
            set {
                this.datedeDebutdesdroitsGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeDebutdesdroitsGUSpecified {
            get {
                return this.datedeDebutdesdroitsGUFieldSpecified;
            }
            set {
                this.datedeDebutdesdroitsGUFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Order 1 keeps the end date after the start date whenever both are written.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime DatedeFindesdroitsGU {
            get {
                return this.datedeFindesdroitsGUField;
            }
            set {
                this.datedeFindesdroitsGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeFindesdroitsGUSpecified {
            get {
                return this.datedeFindesdroitsGUFieldSpecified;
            }
            set {
                this.datedeFindesdroitsGUFieldSpecified = value;
            }
        }
    }
    
    /// <summary>
    /// Contract block with eight child elements in the fixed order 0 to 7: six code strings, then
    /// the rights period and then the guarantees block. Any member left null is omitted from the
    /// output.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class ContratComplementaireEnGU_SE_INFO_ADR {
        
        private string identifiantdeOrganismecomplementaireGUField;
        
        private string codeGarantiesEffectivesField;
        
        private string codeIndicateurdetraitementenGUField;
        
        private string typedeServiceAssocieContratenGUField;
        
        private string identifiantdeOrganismeComplementaireField;
        
        private string codeAiguillageSTSenGUField;
        
        private PeriodesDeDroitsEnGU_SE_INFO_ADR periodesDeDroitsEnGUField;
        
        private GarantiesComplementairesEnGU_SE_INFO_ADR garantiesComplementairesEnGUField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdentifiantdeOrganismecomplementaireGU {
            get {
                return this.identifiantdeOrganismecomplementaireGUField;
            }
            set {
                this.identifiantdeOrganismecomplementaireGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeGarantiesEffectives {
            get {
                return this.codeGarantiesEffectivesField;
            }
            set {
                this.codeGarantiesEffectivesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CodeIndicateurdetraitementenGU {
            get {
                return this.codeIndicateurdetraitementenGUField;
            }
            set {
                this.codeIndicateurdetraitementenGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string TypedeServiceAssocieContratenGU {
            get {
                return this.typedeServiceAssocieContratenGUField;
            }
            set {
                this.typedeServiceAssocieContratenGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string IdentifiantdeOrganismeComplementaire {
            get {
                return this.identifiantdeOrganismeComplementaireField;
            }
            set {
                this.identifiantdeOrganismeComplementaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string CodeAiguillageSTSenGU {
            get {
                return this.codeAiguillageSTSenGUField;
            }
            set {
                this.codeAiguillageSTSenGUField = value;
            }
        }
        
        /// <summary>
        /// A null period omits the whole element; a period object with both Specified flags false
        /// is still written, but empty.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public PeriodesDeDroitsEnGU_SE_INFO_ADR PeriodesDeDroitsEnGU {
            get {
                return this.periodesDeDroitsEnGUField;
            }
            set {
                this.periodesDeDroitsEnGUField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public GarantiesComplementairesEnGU_SE_INFO_ADR GarantiesComplementairesEnGU {
            get {
                return this.garantiesComplementairesEnGUField;
            }
            set {
                this.garantiesComplementairesEnGUField = value;
            }
        }
    }
    
    /// <summary>
    /// Complementary-organisation block: two code strings, then the contract that carries the
    /// rights period and guarantees.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class OrganismeComplementaire_SE_INFO_ADR {
        
        private string codeModedeGestionComplementaireField;
        
        private string codeSupportComplementaireField;
        
        private ContratComplementaireEnGU_SE_INFO_ADR contratComplementaireEnGUField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeModedeGestionComplementaire {
            get {
                return this.codeModedeGestionComplementaireField;
            }
            set {
                this.codeModedeGestionComplementaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeSupportComplementaire {
            get {
                return this.codeSupportComplementaireField;
            }
            set {
                this.codeSupportComplementaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public ContratComplementaireEnGU_SE_INFO_ADR ContratComplementaireEnGU {
            get {
                return this.contratComplementaireEnGUField;
            }
            set {
                this.contratComplementaireEnGUField = value;
            }
        }
    }
    
    /// <summary>
    /// Declared-accident block: IdentifiantAT and a management code, followed by the managing
    /// organisation; the class it references is declared just after this one.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class AccidentDeTravailDeclare_SE_INFO_ADR {
        
        private string identifiantATField;
        
        private string codegestionAssuranceATdeclareField;
        
        /// <summary>
        /// Holds an OrganismeAMO_SE_INFO_ADR, and AccidentDeTravailDeclare_SE_INFO_ADR is the class
        /// here that refers to that type.
        /// </summary>
        private OrganismeAMO_SE_INFO_ADR organismeAMOField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdentifiantAT {
            get {
                return this.identifiantATField;
            }
            set {
                this.identifiantATField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodegestionAssuranceATdeclare {
            get {
                return this.codegestionAssuranceATdeclareField;
            }
            set {
                this.codegestionAssuranceATdeclareField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public OrganismeAMO_SE_INFO_ADR OrganismeAMO {
            get {
                return this.organismeAMOField;
            }
            set {
                this.organismeAMOField = value;
            }
        }
    }
    
    /// <summary>
    /// Four code strings with no value-type members, so there are no Specified flags and a null
    /// string is simply left out.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public class OrganismeAMO_SE_INFO_ADR {
        
        private string codeRegimeField;
        
        private string codeCaisseGestionnaireField;
        
        private string codeCentreGestionnaireField;
        
        private string codePresentationSupportAMOField;
        
        /// <summary>
        /// Order 0 to 3 fixes the output sequence CodeRegime, CodeCaisseGestionnaire,
        /// CodeCentreGestionnaire, CodePresentationSupportAMO; a new element needs its own Order
        /// value to keep the sequence valid.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeRegime {
            get {
                return this.codeRegimeField;
            }
            set {
                this.codeRegimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeCaisseGestionnaire {
            get {
                return this.codeCaisseGestionnaireField;
            }
            set {
                this.codeCaisseGestionnaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CodeCentreGestionnaire {
            get {
                return this.codeCentreGestionnaireField;
            }
            set {
                this.codeCentreGestionnaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CodePresentationSupportAMO {
            get {
                return this.codePresentationSupportAMOField;
            }
            set {
                this.codePresentationSupportAMOField = value;
            }
        }
    }
}
