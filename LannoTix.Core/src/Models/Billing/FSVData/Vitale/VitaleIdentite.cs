/*
 * Holds the identity read from a card as nineteen mapped values, with indexes 0 to 18 and 11
 * unused. Names, address lines, Nir, its key and dates are all kept as strings. Display properties
 * join these strings for the screen, and ToPatient copies the name, address and a parsable birth
 * date into a new Patient.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers.Billing;
using LannoTix.Core.Models.Db;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Calnotia.Billing.Helpers;
using Calnotia.Billing.Models.Beneficiary;

namespace LannoTix.Core.Models.Billing.FSVData.Vitale;

internal class VitaleIdentite
{
    [DataMapping(0)]
    public string NomUsuel { get; set; }
    
    [DataMapping(1)]
    public string NomDeFamille { get; set; }
    
    [DataMapping(2)]
    public string Prenom { get; set; }
    
    [DataMapping(3)]
    public string AdresseLigne1 { get; set; }
    
    [DataMapping(4)]
    public string AdresseLigne2 { get; set; }
    
    [DataMapping(5)]
    public string AdresseLigne3 { get; set; }
    
    [DataMapping(6)]
    public string AdresseLigne4 { get; set; }
    
    [DataMapping(7)]
    public string AdresseLigne5 { get; set; }
    
    [DataMapping(8)]
    public string Nir { get; set; }
    
    [DataMapping(9)]
    public string CleNir { get; set; }
    
    [DataMapping(10, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateCertificationNir { get; set; }
    
    [DataMapping(12, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateNaissance { get; set; }
    
    [DataMapping(13)]
    public int RangNaissance { get; set; }
    
    [DataMapping(14)]
    public Qualite Qualite { get; set; }
    
    [DataMapping(15)]
    public Enums.CodeServiceAmoBeneficiaire CodeServiceAmo { get; set; }
    
    [DataMapping(16, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateDebutAmo { get; set; }
    
    [DataMapping(17, DateTimeFormat = "AAAAMMJJ0000")]
    public string DateFinAmo { get; set; }
    
    [DataMapping(18)]
    public string DonneesRufAmo { get; set; }

    /// <summary>
    /// Joins three parts with single spaces and trims only the ends. An empty middle part therefore
    /// leaves a double space inside: "A", null and "B" give "A  B". DisplayAddress follows the same
    /// rule.
    /// </summary>
    public string DisplayName => $"{NomUsuel} {NomDeFamille} {Prenom}".Trim();
    
    public string DisplayAddress => $"{AdresseLigne1} {AdresseLigne2} {AdresseLigne3} {AdresseLigne4} {AdresseLigne5}".Trim();
    
    /// <summary>
    /// Puts two spaces between the formatted Nir and its key.
    /// </summary>
    public string DisplayNir => $"{Nir.FormatNir()}  {CleNir}".Trim();
    
    public string DisplayBirthDate
    {
        get
        {
            // An unparsable or missing DateNaissance yields an empty string before any service is
            // resolved.
            if (!DateNaissance.ToDateTime(out var value))
                return string.Empty;

            // Resolves IDateTimeService from the MobileUnity container on every read, so that
            // service must be registered before this property is used.
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            var age = value.GetAgeString(now);
            // Formats with the current culture, because interpolation supplies no format provider.
            // The age string follows in parentheses.
            return $"{value:dddd d MMMM yyyy} ({age})";
        }
    }
    
    public Patient ToPatient()
    {
        // Keeps one name when the two match, otherwise joins them: "A" and "A" give "A", while "B"
        // and "A" give "B A". This join is not trimmed.
        var lastName = NomUsuel == NomDeFamille
            ? NomDeFamille
            : $"{NomUsuel} {NomDeFamille}";

        var patient = new Patient
        {
            LastName = lastName,
            FirstName = Prenom,
            Address = $"{AdresseLigne1} {AdresseLigne2} {AdresseLigne3} {AdresseLigne4} {AdresseLigne5}".Trim()
        };

        // BirthDate is set only when parsing succeeds; otherwise it keeps the Patient default.
        if (DateNaissance.ToDateTime(out var birthDate))
            patient.BirthDate = birthDate;

        return patient;
    }
}
