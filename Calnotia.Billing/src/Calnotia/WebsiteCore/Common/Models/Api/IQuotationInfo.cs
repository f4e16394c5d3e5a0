/*
 * Exposes optional read-only lists of key letters and billing themes; either list may be null, so
 * callers check before iterating.
 */
using System.Collections.Generic;
using Calnotia.Billing.Interfaces.Quotation;
using Calnotia.WebsiteCore.Common.Models.Db;

namespace Calnotia.WebsiteCore.Common.Models.Api;

public interface IQuotationInfo
{
    IReadOnlyList<IKeyLetter>? KeyLetters { get; }
    
    IReadOnlyList<IBillingTheme>? BillingThemes { get; }
}
