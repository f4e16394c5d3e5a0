using Newtonsoft.Json;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using Calnotia.Billing.Models.Enums;
using SQLite;
using System.Collections.ObjectModel;
using Mobile.Core.Extensions;

namespace LannoTix.Core.Models.Db;

/// <summary>
/// Represents a patient in an online appointment booking system with
/// personal information and insurance data.
/// </summary>
public class Patient : LannoTix.Core.Models.Api.ModelBaseApi
{
    /// <summary>
    /// PhoneNumbers starts as an empty collection, so a new patient can be bound and have numbers
    /// added without a null check.
    /// </summary>
    public Patient()
    {
        PhoneNumbers = new ObservableCollection<PhoneNumber>();
    }
     
    /// <summary>
    /// The short JSON names keep the payload small; renaming one breaks exchange with data written
    /// under the old name.
    /// </summary>
    [JsonProperty("i")]
    [PrimaryKey]
    public int Id { get; set; }

    [JsonProperty("n")]
    public string LastName { get; set; }

    [JsonProperty("f")]
    public string FirstName { get; set; }

    [JsonProperty("bd")]
    public DateTime? BirthDate { get; set; }

    [JsonProperty("j")]
    public string Job { get; set; }

    [JsonProperty("m")]
    public string MailAddress { get; set; }

    [JsonProperty("aid")]
    public string ApplicationUserId { get; set; }

    [JsonProperty("ad")]
    public string Address { get; set; }

    [JsonProperty("igm")]
    public bool? IsGenderMale { get; set; }

    [JsonProperty("z")]
    public string Zipcode { get; set; }

    [JsonProperty("c")]
    public string City { get; set; }

    [JsonProperty("co")]
    public string Country { get; set; }

    /// <summary>
    /// Gets or sets the social security number of the patient.
    /// </summary>
    [JsonProperty("sn")]
    public long SocialSecurityNumber { get; set; }

    /// <summary>
    /// Gets or sets the social security key of the patient.
    /// Used as part of the complete social security identification.
    /// </summary>
    [JsonProperty("sk")]
    public short SocialSecurityKey { get; set; }

    /// <summary>
    /// Gets or sets the name of the patient's supplementary mutual insurance.
    /// </summary>
    [JsonProperty("mu")]
    public string Mutual { get; set; }

    /// <summary>
    /// Gets or sets the number of the mutual insurance card.
    /// </summary>
    [JsonProperty("mn")]
    public long MutualNumber { get; set; }

    /// <summary>
    /// Gets the unique identifier for this patient instance.
    /// </summary>
    [JsonProperty("g")]
    public Guid Guid { get; private set; }

    /// <summary>
    /// Contains the local reference number of the patient.
    /// </summary>
    [JsonProperty("lrf")]
    public string LocalRef { get; set; }

    /// <summary>
    /// Gets or sets the date and time of the last local modification of the patient.
    /// </summary>
    [JsonProperty("llmd")]
    public DateTime? LocalModificationDateTime { get; set; }


    /// <summary>
    /// Gets or sets the unique identifier of the insured person.
    /// </summary>
    [JsonProperty("iid")]
    public int InsuredId { get; set; }

    /// <summary>
    /// Gets or sets the local reference number of the insured person.
    /// </summary>
    [JsonProperty("irf")]
    public string InsuredRef { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the subscriber to whom the patient is attached.
    /// </summary>
    [JsonProperty("pid")]
    public int? ParentId { get; set; }

    /// <summary>
    /// Gets or sets the token allowing patient account creation.
    /// </summary>
    [JsonProperty("act")]
    public string AccountCreationToken { get; set; }

    /// <summary>
    /// Gets or sets the email address used to create the account.
    /// </summary>
    [JsonProperty("ac")]
    public string AccountMail { get; set; }

    [JsonProperty("nir")]
    public string Nir { get; set; }

    [JsonProperty("rn")]
    public int RangNaissance { get; set; }

    /// <summary>
    /// Only the four management fields are copied from the insured data; the beneficiary argument
    /// is not read here.
    /// </summary>
    internal void SetBeneficiaryInformation(VitaleDonneesAssure vitaleDonneesAssure, LannoTix.Core.Models.Billing.FSVData.Vitale.VitaleBeneficiaire? vitaleBeneficiaire)
    {
        CodeRegime = vitaleDonneesAssure.CodeRegime;
        CaisseGestionnaire = vitaleDonneesAssure.CaisseGestionnaire;
        CentreGestionnaire = vitaleDonneesAssure.CentreGestionnaire;
        CodeGestion = vitaleDonneesAssure.CodeGestion;
    }

    /// <summary>
    /// Gets or sets the insurance regime code for the patient.
    /// </summary>
    [JsonIgnore]
    public CodeRegime CodeRegime { get; set; }

    /// <summary>
    /// Gets or sets the managing insurance fund.
    /// </summary>
    [JsonIgnore]
    public short CaisseGestionnaire { get; set; }

    /// <summary>
    /// Gets or sets the insurance management center number.
    /// </summary>
    [JsonIgnore]
    public short CentreGestionnaire { get; set; }

    /// <summary>
    /// Gets or sets the insurance management code.
    /// </summary>
    [JsonIgnore]
    public string CodeGestion { get; set; }
    /// <summary>
    /// The members from here on are marked JsonIgnore, so they never travel in the API payload and
    /// must be filled locally.
    /// </summary>
    [JsonIgnore]
    public string Motive { get; set; }

    /// <summary>
    /// Icons to be displayed like handicap,...
    /// </summary>
    [JsonIgnore]
    public int? Icons { get; set; }

    [JsonIgnore]
    public string Age { get; set; }

    [JsonIgnore]
    public bool HasVitaleCard { get; set; }

    /// <summary>
    /// Indicates whether the user has an online account.
    /// </summary>
    [JsonIgnore]
    public bool HasOnlineAccount { get; set; }

    /// <summary>
    /// A list of patient phone numbers
    /// </summary>
    [JsonProperty("pn")]
    [Ignore]
    public ObservableCollection<PhoneNumber> PhoneNumbers { get; set; }

    /// <summary>
    /// Server reference for the patient
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public int RemoteId { get; set; }

    /// <summary>
    /// The display order is last name, then first name, e.g. "Martin Paul"; a null part leaves an
    /// empty space.
    /// </summary>
    public override string ToString()
    {
        return $"{LastName} {FirstName}";
    }

    [JsonIgnore]
    [Ignore]
    public bool CreateAccount { get; set; }


    [JsonIgnore]
    [Ignore]
    public string FullName { get; set; }

    [JsonIgnore]
    [Ignore]
    public string FullNameSearch { get; set; }

    /// <summary>
    /// ZipCodeCity always has a space, even when both parts are null, e.g. " ".
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public string ZipCodeCity => Zipcode + " " + City;

    [JsonIgnore]
    [Ignore]
    public string Gender
    {
        get
        {
            // Gender returns null when it is unknown, so callers must handle a third state besides
            // the two labels.
            if (IsGenderMale is null)
            {
                return null;
            }
            if (IsGenderMale.Value)
            {
                return "Homme";
            }
            else
            {
                return "Femme";
            }
        }
    }
    [Ignore]
    public string ExactSearch { get; set; }
    /// <summary>
    /// NameSort has no JsonIgnore, so it goes out in JSON while being excluded from the table.
    /// </summary>
    [Ignore]
    public string NameSort
    {
        get
        {
            // The whitespace test already rules out an empty string; a last name of only spaces
            // falls through to the first name, and "?" results when neither has a letter.
            if (!String.IsNullOrWhiteSpace(LastName) && LastName.Length > 0)
            {
                return LastName[0].ToString().ToUpper();
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(FirstName) && FirstName.Length > 0)
                {
                    return FirstName[0].ToString().ToUpper();
                }
            }
            return "?";
        }
    }

    [JsonIgnore]
    [Ignore]
    public string FirstNameUpper { get; private set; }

    [JsonIgnore]
    [Ignore]
    public string LastNameUpper { get; private set; }

    /// <summary>
    /// SetSearch must be called after the names change, since the upper-case and search fields are
    /// stored values, not computed ones.
    /// </summary>
    public void SetSearch()
    {
        // Spaces and hyphens are dropped and diacritics removed, so "Jean-Émile" becomes
        // "JEANEMILE".
        FirstNameUpper = FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
        LastNameUpper = LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
        ExactSearch = FirstNameUpper + LastNameUpper;
        // Repeating the first name around the last lets a single Contains match "first last" and
        // "last first" order, e.g. "PAULMARTINPAUL".
        FullNameSearch = FirstNameUpper + LastNameUpper + FirstNameUpper;
        FullName = LastNameUpper + " " + FirstNameUpper;
    }
}

/// <summary>
/// PatientSummary is a light copy holding only id and names.
/// </summary>
public class PatientSummary : LannoTix.Core.Models.Api.ModelBaseApi
{
    public PatientSummary()
    {
        
    }

    /// <summary>
    /// The summary copies the names and builds its search fields at once.
    /// </summary>
    public PatientSummary(Patient patient)
    {
        Id = patient.Id;
        FirstName = patient.FirstName;
        LastName = patient.LastName;
        SetFullName();
    }

    [JsonProperty("i")]
    [PrimaryKey]
    public int Id { get; set; }

    /// <summary>
    /// The last name uses key "l" here but "n" on Patient, so the two payloads are not
    /// interchangeable.
    /// </summary>
    [JsonProperty("l")]
    public string LastName { get; set; }

    [JsonProperty("f")]
    public string FirstName { get; set; }

    [Ignore]
    public string FullName { get; set; }

    [Ignore]
    public string FullNameSearch { get; set; }

    [Ignore]
    public string NameSort
    {
        get
        {
            if (!String.IsNullOrWhiteSpace(LastName) && LastName.Length > 0)
            {
                return LastName[0].ToString().ToUpper();
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(FirstName) && FirstName.Length > 0)
                {
                    return FirstName[0].ToString().ToUpper();
                }
            }
            return "?";
        }
    }

    public void SetFullName()
    {
        // Unlike Patient.SetSearch, only spaces are removed here, so hyphens and accents stay in
        // the search text.
        var fName = FirstName?.Replace(" ", "").ToUpper();
        var lName = LastName?.Replace(" ", "").ToUpper();
        FullNameSearch = fName + lName + fName;
        FullName = lName + " " + fName;
    }
}

public class PhoneNumber
{
    [PrimaryKey]
    [JsonProperty("i")]
    public int Id { get; set; }


    [JsonProperty("p")]
    public string Phone { get; set; }

    [JsonProperty("t")]
    public PhoneNumberType PhoneNumberType { get; set; }

    [JsonProperty("ph")]
    public string PhysicianId { get; set; }


    [JsonProperty("pa")]
    public int? PatientId { get; set; }
}
