/*
 * Read-only view of a billing code, with its code and label, an optional validity end date,
 * classification enums, two optional functional group strings and the quotations linked to it.
 */
using System;
using System.Collections.Generic;
using Calnotia.Billing.Interfaces.Quotation;
using Calnotia.Billing.Models.Enums;

namespace Calnotia.WebsiteCore.Common.Models.Db;

public interface IKeyLetter
{
    string Code { get; }
    string Label { get; }
    DateTime? EndOfValidityDate { get; }
    PrestationType PrestationType { get; }
    NomenclatureType NomenclatureType { get; }
    string? FunctionalGroupGeneral { get; }
    string? FunctionalGroupDetail { get; }
    Compatibility RefinedCoding { get; }
    BenefitOrigin BenefitOrigin { get; }
    IEnumerable<IBillingQuotation> Quotations { get; }
}
