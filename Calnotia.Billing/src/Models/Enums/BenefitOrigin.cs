namespace Calnotia.Billing.Models.Enums;

/// <summary>
/// PS = 0 / LPS = 1
/// </summary>
public enum BenefitOrigin
{
    Ps,
    Lps
}
