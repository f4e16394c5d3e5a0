/*
 * Named group of billing quotations, each pointing back through BillingThemeId.
 */
using System.Collections.Generic;

namespace Calnotia.Billing.Interfaces.Quotation;

public interface IBillingTheme
{
    int Id { get; }
    string Name { get; }
    IEnumerable<IBillingQuotation> Quotations { get; }
}
