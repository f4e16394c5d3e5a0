/*
 * Bundle of quotation reference data (key letters, billing themes and per-specialty code lists),
 * serialized by Newtonsoft under one-letter names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Calnotia.Billing.Interfaces.Quotation;
using Calnotia.Billing.Models.Enums;
using Calnotia.WebsiteCore.Common.Models.Api;
using Calnotia.WebsiteCore.Common.Models.Db;

namespace Calnotia.Billing.Models;

public class QuotationInfo : IQuotationInfo
{
    /// <summary>
    /// null! leaves these properties null until they are assigned or deserialized.
    /// </summary>
    [JsonProperty(PropertyName = "a")] public IReadOnlyList<IKeyLetter> KeyLetters { get; set; } = null!;

    [JsonProperty(PropertyName = "b")] public IReadOnlyList<IBillingTheme> BillingThemes { get; set; } = null!;

    [JsonProperty(PropertyName = "c")] public IReadOnlyList<SpecialtyCodes> SpecialtyCodes { get; set; } = null!;
}

public class SpecialtyCodes
{
    [JsonProperty(PropertyName = "a")] public CodeSpecialite Specialty { get; set; }
    /// <summary>
    /// Has no initializer, so it stays null until set.
    /// </summary>
    [JsonProperty(PropertyName = "b")] public List<string> Codes { get; set; }
}
