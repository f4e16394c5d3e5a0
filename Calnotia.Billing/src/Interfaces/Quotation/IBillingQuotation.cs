/*
 * Read-only billing rate: a key letter with a quote value, label and subdivision, grouped under a
 * theme and valid between optional dates.
 */
using System;
using Newtonsoft.Json;
using Calnotia.WebsiteCore.Common.Models.Db;

namespace Calnotia.Billing.Interfaces.Quotation;

public interface IBillingQuotation
{
    int Id { get; }
    string LetterKeyId { get; }
    IKeyLetter KeyLetter { get; }
    int Quote { get; }
    int BillingThemeId { get; }
    IBillingTheme BillingTheme { get; }
    string Label { get; }
    string SubDivision { get; }
    DateTime? Start { get; }
    DateTime? End { get; }
}
