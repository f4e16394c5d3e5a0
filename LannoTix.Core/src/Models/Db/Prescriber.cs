/*
 * Stores a prescriber as a SQLite row keyed by Id, exchanged through short JSON keys, and
 * implements IPrescriber for the billing library. SetSearch must be called after the names are
 * set; it fills the search, display and sort fields, which are not stored and stay null until
 * then.
 */
using Calnotia.Billing.Interfaces;
using Newtonsoft.Json;
using SQLite;
using Calnotia.Billing.Models.Enums;
using LannoTix.Core.Models.Api;
using Mobile.Core.Extensions;

namespace LannoTix.Core.Models.Db;

public class Prescriber : ModelBaseApi, IPrescriber
{
    [JsonProperty("a")]
    [PrimaryKey]
    public int Id { get; set; }

    [JsonProperty("b")]
    public string LastName { get; set; }

    [JsonProperty("c")]
    public string FirstName { get; set; }


    [JsonProperty("d")]
    public string Address { get; set; }

    [JsonProperty("e")]
    public string City { get; set; }

    [JsonProperty("f")]
    public string ZipCode { get; set; }

    [JsonProperty("g")]
    public string Rpps { get; set; }

    [JsonProperty("m")]
    public string CleRPPSPrescripteur { get; set; }

    [JsonProperty("n")]
    public string IdentificationFacturationPrescripteur { get; set; }

    [JsonProperty("o")]
    public string CleFacturationPrescripteur { get; set; }

    [JsonProperty("h")]
    public string Phone { get; set; }

    [JsonProperty("i")]
    public string Email { get; set; }

    [JsonProperty("j")]
    public int Score { get; set; }

    [JsonProperty("k")]
    public string Note { get; set; }

    [JsonProperty("phid")]
    public string PhysicianId { get; set; }

    [JsonProperty("l")]
    public DateTime CreationDate { get; set; }

    [JsonProperty("p")]
    public CodeSpecialite CodeSpecialiteSalarie { get; set; }

    [JsonProperty("q")]
    public string IdentificationStructureSalarie { get; set; }

    [JsonProperty("r")]
    public string IdentificationPrescription { get; set; }

    [JsonProperty("s")]
    public CodeExercice? CodeExercicePrescripteur { get; set; }

    [JsonProperty("t")]
    public string CodePrescription { get; set; }

    /// <summary>
    /// Not stored in SQLite but still serialized, since it lacks JsonIgnore. SetSearch fills it
    /// through SetNameSort.
    /// </summary>
    [Ignore]
    public string NameSort { get; set; }
    /// <summary>
    /// Uses the raw names rather than the normalized ones, so an accent stays: a last name starting
    /// with "é" gives "É". When both names are blank it falls back to "?".
    /// </summary>
    private string SetNameSort()
    {
        if (!string.IsNullOrWhiteSpace(LastName) && LastName.Length > 0)
            return LastName[0].ToString().ToUpper();

        if (!string.IsNullOrWhiteSpace(FirstName) && FirstName.Length > 0)
            return FirstName[0].ToString().ToUpper();

        return "?";
    }


    [JsonIgnore]
    [Ignore]
    public string FullNameSearch { get; set; }

    [JsonIgnore]
    [Ignore]
    public string FullName { get; set; }

    [JsonIgnore]
    [Ignore]
    public string FirstNameUpper { get; private set; }

    [JsonIgnore]
    [Ignore]
    public string LastNameUpper { get; private set; }

    /// <summary>
    /// Strips accents, spaces and hyphens before uppercasing. FirstName "Ab-c" and LastName "De f"
    /// give "ABC" and "DEF". FullNameSearch becomes "ABCDEFABC", so a substring search matches
    /// either name order, and FullName becomes "DEF ABC". A null name stays null and adds nothing
    /// to the concatenations.
    /// </summary>
    public void SetSearch()
    {
        FirstNameUpper = FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
        LastNameUpper = LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();

        FullNameSearch = FirstNameUpper + LastNameUpper + FirstNameUpper;
        FullName = LastNameUpper + " " + FirstNameUpper;

        NameSort = SetNameSort(); 
    }
}
