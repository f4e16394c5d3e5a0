namespace AdriServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class PeriodesDeDroitsCouverture_SE_INFO_ADR {
        
        private string codeALDField;
        
        private string codeSituationField;
        
        private System.DateTime datedeDebutdeCouvertureField;
        
        private bool datedeDebutdeCouvertureFieldSpecified;
        
        private System.DateTime datedeFindeCouvertureField;
        
        private bool datedeFindeCouvertureFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeALD {
            get {
                return this.codeALDField;
            }
            set {
                this.codeALDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeSituation {
            get {
                return this.codeSituationField;
            }
            set {
                this.codeSituationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=2)]
        public System.DateTime DatedeDebutdeCouverture {
            get {
                return this.datedeDebutdeCouvertureField;
            }
            set {
                this.datedeDebutdeCouvertureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeDebutdeCouvertureSpecified {
            get {
                return this.datedeDebutdeCouvertureFieldSpecified;
            }
            set {
                this.datedeDebutdeCouvertureFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=3)]
        public System.DateTime DatedeFindeCouverture {
            get {
                return this.datedeFindeCouvertureField;
            }
            set {
                this.datedeFindeCouvertureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeFindeCouvertureSpecified {
            get {
                return this.datedeFindeCouvertureFieldSpecified;
            }
            set {
                this.datedeFindeCouvertureFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class PeriodesDroitsAMO_SE_INFO_ADR {
        
        private System.DateTime datedeDebutdeDroitsAMOField;
        
        private bool datedeDebutdeDroitsAMOFieldSpecified;
        
        private System.DateTime datedeFindeDroitsAMOField;
        
        private bool datedeFindeDroitsAMOFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=0)]
        public System.DateTime DatedeDebutdeDroitsAMO {
            get {
                return this.datedeDebutdeDroitsAMOField;
            }
            set {
                this.datedeDebutdeDroitsAMOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeDebutdeDroitsAMOSpecified {
            get {
                return this.datedeDebutdeDroitsAMOFieldSpecified;
            }
            set {
                this.datedeDebutdeDroitsAMOFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime DatedeFindeDroitsAMO {
            get {
                return this.datedeFindeDroitsAMOField;
            }
            set {
                this.datedeFindeDroitsAMOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeFindeDroitsAMOSpecified {
            get {
                return this.datedeFindeDroitsAMOFieldSpecified;
            }
            set {
                this.datedeFindeDroitsAMOFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class SituationParticuliere_SE_INFO_ADR {
        
        private string codeSituationParticuliereField;
        
        private System.DateTime datedeDebutdelaSituationParticuliereField;
        
        private bool datedeDebutdelaSituationParticuliereFieldSpecified;
        
        private System.DateTime datedeFindelaSituationParticuliereField;
        
        private bool datedeFindelaSituationParticuliereFieldSpecified;
        
        private string codeSupportSituationParticuliereField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeSituationParticuliere {
            get {
                return this.codeSituationParticuliereField;
            }
            set {
                this.codeSituationParticuliereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime DatedeDebutdelaSituationParticuliere {
            get {
                return this.datedeDebutdelaSituationParticuliereField;
            }
            set {
                this.datedeDebutdelaSituationParticuliereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeDebutdelaSituationParticuliereSpecified {
            get {
                return this.datedeDebutdelaSituationParticuliereFieldSpecified;
            }
            set {
                this.datedeDebutdelaSituationParticuliereFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=2)]
        public System.DateTime DatedeFindelaSituationParticuliere {
            get {
                return this.datedeFindelaSituationParticuliereField;
            }
            set {
                this.datedeFindelaSituationParticuliereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeFindelaSituationParticuliereSpecified {
            get {
                return this.datedeFindelaSituationParticuliereFieldSpecified;
            }
            set {
                this.datedeFindelaSituationParticuliereFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CodeSupportSituationParticuliere {
            get {
                return this.codeSupportSituationParticuliereField;
            }
            set {
                this.codeSupportSituationParticuliereField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class ServiceAMOFamille_SE_INFO_ADR {
        
        private string codeServiceAMOfamilleField;
        
        private System.DateTime datedeDebutdeServiceAMOfamilleField;
        
        private bool datedeDebutdeServiceAMOfamilleFieldSpecified;
        
        private System.DateTime datedefindeServiceAMOfamilleField;
        
        private bool datedefindeServiceAMOfamilleFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeServiceAMOfamille {
            get {
                return this.codeServiceAMOfamilleField;
            }
            set {
                this.codeServiceAMOfamilleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime DatedeDebutdeServiceAMOfamille {
            get {
                return this.datedeDebutdeServiceAMOfamilleField;
            }
            set {
                this.datedeDebutdeServiceAMOfamilleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeDebutdeServiceAMOfamilleSpecified {
            get {
                return this.datedeDebutdeServiceAMOfamilleFieldSpecified;
            }
            set {
                this.datedeDebutdeServiceAMOfamilleFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=2)]
        public System.DateTime DatedefindeServiceAMOfamille {
            get {
                return this.datedefindeServiceAMOfamilleField;
            }
            set {
                this.datedefindeServiceAMOfamilleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedefindeServiceAMOfamilleSpecified {
            get {
                return this.datedefindeServiceAMOfamilleFieldSpecified;
            }
            set {
                this.datedefindeServiceAMOfamilleFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class Assure_SE_INFO_ADR {
        
        private Matricule_SE_INFO_ADR nIRassureField;
        
        private string codeGestionAMassureField;
        
        private ServiceAMOFamille_SE_INFO_ADR serviceAMOFamilleField;
        
        private OrganismeAMO_SE_INFO_ADR organismeAMOField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Matricule_SE_INFO_ADR NIRassure {
            get {
                return this.nIRassureField;
            }
            set {
                this.nIRassureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeGestionAMassure {
            get {
                return this.codeGestionAMassureField;
            }
            set {
                this.codeGestionAMassureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public ServiceAMOFamille_SE_INFO_ADR ServiceAMOFamille {
            get {
                return this.serviceAMOFamilleField;
            }
            set {
                this.serviceAMOFamilleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public OrganismeAMO_SE_INFO_ADR OrganismeAMO {
            get {
                return this.organismeAMOField;
            }
            set {
                this.organismeAMOField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class Matricule_SE_INFO_ADR {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class SituationAdministrativeAMO_SE_INFO_ADR {
        
        private string rangDeNaissanceField;
        
        private string codeQualiteField;
        
        private string codeExistenceDeclarationdeMTtField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=0)]
        public string RangDeNaissance {
            get {
                return this.rangDeNaissanceField;
            }
            set {
                this.rangDeNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CodeQualite {
            get {
                return this.codeQualiteField;
            }
            set {
                this.codeQualiteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CodeExistenceDeclarationdeMTt {
            get {
                return this.codeExistenceDeclarationdeMTtField;
            }
            set {
                this.codeExistenceDeclarationdeMTtField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class BeneficiaireDeSoins_SE_INFO_ADR {
        
        private string nomUsuelField;
        
        private string nomdeFamilleField;
        
        private string prenomField;
        
        private Matricule_SE_INFO_ADR nIRcertifieField;
        
        private System.DateTime datedeCertificationduNIRField;
        
        private bool datedeCertificationduNIRFieldSpecified;
        
        private string datedeNaissanceField;
        
        private string adresseligne2Field;
        
        private string adresseligne3Field;
        
        private string adresseligne4Field;
        
        private string adresseligne5Field;
        
        private string adresseligne6Field;
        
        private SituationAdministrativeAMO_SE_INFO_ADR situationAdministrativeAMOField;
        
        private Assure_SE_INFO_ADR assureField;
        
        private SituationParticuliere_SE_INFO_ADR situationParticuliereField;
        
        private PeriodesDroitsAMO_SE_INFO_ADR[] periodesDroitsAMOField;
        
        private PeriodesDeDroitsCouverture_SE_INFO_ADR[] periodesDeCodeCouvertureField;
        
        private AccidentDeTravailDeclare_SE_INFO_ADR[] accidentDeTravailDeclareField;
        
        private OrganismeComplementaire_SE_INFO_ADR organismeComplementaireField;
        
        private OrganismeAMO_SE_INFO_ADR accidentDeTravailParDefautField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NomUsuel {
            get {
                return this.nomUsuelField;
            }
            set {
                this.nomUsuelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string NomdeFamille {
            get {
                return this.nomdeFamilleField;
            }
            set {
                this.nomdeFamilleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Prenom {
            get {
                return this.prenomField;
            }
            set {
                this.prenomField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public Matricule_SE_INFO_ADR NIRcertifie {
            get {
                return this.nIRcertifieField;
            }
            set {
                this.nIRcertifieField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=4)]
        public System.DateTime DatedeCertificationduNIR {
            get {
                return this.datedeCertificationduNIRField;
            }
            set {
                this.datedeCertificationduNIRField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeCertificationduNIRSpecified {
            get {
                return this.datedeCertificationduNIRFieldSpecified;
            }
            set {
                this.datedeCertificationduNIRFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string DatedeNaissance {
            get {
                return this.datedeNaissanceField;
            }
            set {
                this.datedeNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string Adresseligne2 {
            get {
                return this.adresseligne2Field;
            }
            set {
                this.adresseligne2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string Adresseligne3 {
            get {
                return this.adresseligne3Field;
            }
            set {
                this.adresseligne3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string Adresseligne4 {
            get {
                return this.adresseligne4Field;
            }
            set {
                this.adresseligne4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string Adresseligne5 {
            get {
                return this.adresseligne5Field;
            }
            set {
                this.adresseligne5Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string Adresseligne6 {
            get {
                return this.adresseligne6Field;
            }
            set {
                this.adresseligne6Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public SituationAdministrativeAMO_SE_INFO_ADR SituationAdministrativeAMO {
            get {
                return this.situationAdministrativeAMOField;
            }
            set {
                this.situationAdministrativeAMOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public Assure_SE_INFO_ADR Assure {
            get {
                return this.assureField;
            }
            set {
                this.assureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public SituationParticuliere_SE_INFO_ADR SituationParticuliere {
            get {
                return this.situationParticuliereField;
            }
            set {
                this.situationParticuliereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PeriodesDroitsAMO", Order=14)]
        public PeriodesDroitsAMO_SE_INFO_ADR[] PeriodesDroitsAMO {
            get {
                return this.periodesDroitsAMOField;
            }
            set {
                this.periodesDroitsAMOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PeriodesDeCodeCouverture", Order=15)]
        public PeriodesDeDroitsCouverture_SE_INFO_ADR[] PeriodesDeCodeCouverture {
            get {
                return this.periodesDeCodeCouvertureField;
            }
            set {
                this.periodesDeCodeCouvertureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AccidentDeTravailDeclare", Order=16)]
        public AccidentDeTravailDeclare_SE_INFO_ADR[] AccidentDeTravailDeclare {
            get {
                return this.accidentDeTravailDeclareField;
            }
            set {
                this.accidentDeTravailDeclareField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public OrganismeComplementaire_SE_INFO_ADR OrganismeComplementaire {
            get {
                return this.organismeComplementaireField;
            }
            set {
                this.organismeComplementaireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public OrganismeAMO_SE_INFO_ADR AccidentDeTravailParDefaut {
            get {
                return this.accidentDeTravailParDefautField;
            }
            set {
                this.accidentDeTravailParDefautField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class CompteRendu_SE_INFO_ADR {
        
        private string codeduDiagnosticField;
        
        private string libelleduDiagnosticField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CodeduDiagnostic {
            get {
                return this.codeduDiagnosticField;
            }
            set {
                this.codeduDiagnosticField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string LibelleduDiagnostic {
            get {
                return this.libelleduDiagnosticField;
            }
            set {
                this.libelleduDiagnosticField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_info_adr")]
    public partial class Reponse_SE_INFO_ADR {
        
        private System.DateTime datedelaReponseField;
        
        private System.DateTime datedeReferenceField;
        
        private bool datedeReferenceFieldSpecified;
        
        private CompteRendu_SE_INFO_ADR compteRenduField;
        
        private BeneficiaireDeSoins_SE_INFO_ADR beneficiaireDeSoinsField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=0)]
        public System.DateTime DatedelaReponse {
            get {
                return this.datedelaReponseField;
            }
            set {
                this.datedelaReponseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=1)]
        public System.DateTime DatedeReference {
            get {
                return this.datedeReferenceField;
            }
            set {
                this.datedeReferenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DatedeReferenceSpecified {
            get {
                return this.datedeReferenceFieldSpecified;
            }
            set {
                this.datedeReferenceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public CompteRendu_SE_INFO_ADR CompteRendu {
            get {
                return this.compteRenduField;
            }
            set {
                this.compteRenduField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public BeneficiaireDeSoins_SE_INFO_ADR BeneficiaireDeSoins {
            get {
                return this.beneficiaireDeSoinsField;
            }
            set {
                this.beneficiaireDeSoinsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_req_adr")]
    public partial class Assure_SE_REQ_ADR {
        
        private Matricule_SE_REQ_ADR nIRassureField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Matricule_SE_REQ_ADR NIRassure {
            get {
                return this.nIRassureField;
            }
            set {
                this.nIRassureField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_req_adr")]
    public partial class Matricule_SE_REQ_ADR {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_req_adr")]
    public partial class SituationAdministrativeAMO_SE_REQ_ADR {
        
        private string rangdeNaissanceField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=0)]
        public string RangdeNaissance {
            get {
                return this.rangdeNaissanceField;
            }
            set {
                this.rangdeNaissanceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_req_adr")]
    public partial class BeneficiaireDeSoins_SE_REQ_ADR {
        
        private Matricule_SE_REQ_ADR nIRcertifieField;
        
        private string datedeNaissanceField;
        
        private SituationAdministrativeAMO_SE_REQ_ADR situationAdministrativeAMOField;
        
        private Assure_SE_REQ_ADR assureField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public Matricule_SE_REQ_ADR NIRcertifie {
            get {
                return this.nIRcertifieField;
            }
            set {
                this.nIRcertifieField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string DatedeNaissance {
            get {
                return this.datedeNaissanceField;
            }
            set {
                this.datedeNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public SituationAdministrativeAMO_SE_REQ_ADR SituationAdministrativeAMO {
            get {
                return this.situationAdministrativeAMOField;
            }
            set {
                this.situationAdministrativeAMOField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public Assure_SE_REQ_ADR Assure {
            get {
                return this.assureField;
            }
            set {
                this.assureField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "8.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ir:se_req_adr")]
    public partial class Requete_SE_REQ_ADR {
        
        private System.DateTime datedeReferenceField;
        
        private BeneficiaireDeSoins_SE_REQ_ADR beneficiaireDeSoinsField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=0)]
        public System.DateTime DatedeReference {
            get {
                return this.datedeReferenceField;
            }
            set {
                this.datedeReferenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public BeneficiaireDeSoins_SE_REQ_ADR BeneficiaireDeSoins {
            get {
                return this.beneficiaireDeSoinsField;
            }
            set {
                this.beneficiaireDeSoinsField = value;
            }
        }
    }
}
