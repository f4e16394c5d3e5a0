using Calnotia.Billing.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing;

/// <summary>
/// Nomenclature entry; JSON keys are single letters, so keep them stable when reordering.
/// </summary>
public class LetterKey
{
    /// <summary>
    /// Nomenclature code / ID of this LetterKey
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public string Code { get; set; }

    /// <summary>
    /// Label of this LetterKey. Example : "Pression artérielle, automesure, par série de vingt mesures réalisée sur une période minimale de trois jours (pour mémoire)"
    /// </summary>
    [JsonProperty(PropertyName = "b")]
    public string Label { get; set; }

    /// <summary>
    /// The End of validity date for current values from Nomenclature. When null, it's still valid
    /// </summary>
    [JsonProperty(PropertyName = "c")]
    public DateTime? EndOfValidityDate { get; set; }

    /// <summary>
    /// Type of service for this LetterKey
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public PrestationType PrestationType { get; set; }

    /// <summary>
    /// Type of medical act for this LetterKey
    /// </summary>
    [JsonProperty(PropertyName = "e")]
    public NomenclatureType NomenclatureType { get; set; }

    /// <summary>
    /// Functional group for this LetterKey, voy in FSV code 8.3 "specialites Lexique" or 8.4.2.1
    /// </summary>
    [JsonProperty(PropertyName = "f")]
    public string FunctionalGroupGeneral { get; set; }

    /// <summary>
    /// Functional group for this LetterKey, voy in FSV code 8.3 "specialites Lexique" or 8.4.2.1
    /// </summary>
    [JsonProperty(PropertyName = "g")]
    public string FunctionalGroupDetail { get; set; }

    /// <summary>
    /// Define that this acte have a high accuracy (precision supplementaire [Point B4 FSV])
    /// </summary>
    [JsonProperty(PropertyName = "h")]
    public RefinedCoding RefinedCoding { get; set; }

    /// <summary>
    /// Definition of the benefit origin for this LetterKey regarding the contagion or etiology (NGAP rule "ETIOLOGIE ACCIDENTEL" and "ETIOLOGIE PROFESSIONEL" in NGAP Title 20)
    /// </summary>
    [JsonProperty(PropertyName = "i")]
    public BenefitOrigin BenefitOrigin { get; set; }

    /// <summary>
    /// Excluded from JSON to avoid a cycle back through BillingQuotation.LetterKey.
    /// </summary>
    [JsonIgnore]
    public List<BillingQuotation> Quotations { get; set; }
}
