/*
 * Holds one priced quotation that links a LetterKey to a BillingTheme, with a label, subdivision
 * and optional Start/End window, serialized to JSON under one-letter keys.
 */
using Newtonsoft.Json;
using System;

namespace LannoTix.Core.Models.Billing;

public class BillingQuotation
{
    [JsonProperty(PropertyName = "a")]
    public int Id { get; set; }

    [JsonProperty(PropertyName = "b")]
    public string LetterKeyId { get; set; }

    /// <summary>
    /// Only LetterKeyId is written to JSON, so after deserializing this object stays null until
    /// something assigns it.
    /// </summary>
    [JsonIgnore]
    public LetterKey LetterKey { get; set; }

    [JsonProperty(PropertyName = "d")]
    public int Quote { get; set; }

    [JsonProperty(PropertyName = "e")]
    public int BillingThemeId { get; set; }

    [JsonProperty(PropertyName = "f")]
    public BillingTheme BillingTheme { get; set; }

    [JsonProperty(PropertyName = "g")]
    public string Label { get; set; }

    [JsonProperty(PropertyName = "h")]
    public string SubDivision { get; set; }

    [JsonProperty(PropertyName = "i")]
    public DateTime? Start { get; set; }

    [JsonProperty(PropertyName = "j")]
    public DateTime? End { get; set; }
}
