/*
 * Names a group of quotations; Quotations has no JsonProperty, so it serializes under its plain
 * name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Billing;

public class BillingTheme
{
    [JsonProperty(PropertyName = "a")]
    public int Id { get; set; }

    [JsonProperty(PropertyName = "b")]
    public string Name { get; set; }

    public List<BillingQuotation> Quotations { get; set; }
}
