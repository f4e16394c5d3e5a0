/*
 * Drives a multi-step account sign-up form. The user enters first and last name, then login,
 * password and email, then city and zip code, reviews a summary, and the view model itself is
 * handed to the account web service. ValidateStep is the forward entry point: it clears
 * ValidationErrors, runs the checks for the current Step, and advances Step only when they all
 * pass. PreviousStep and GoToStep move back or jump without checking. Each setter ignores equal
 * values and raises change notification, so the Is*Valid flags and ValidationErrors can drive the
 * page. The Newtonsoft attributes choose the short keys used when the object is serialized and
 * leave out the picker and raw-text helpers.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using Mobile.Core.ViewModels;
using Newtonsoft.Json;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Enums;
using Mobile.Core.Models;
using LannoTix.Core.Models.Enums;


namespace LannoTix.Core.ViewModels.Account;

public class CreateAccountViewModel : PageViewModelBase
{
    /// <summary>
    /// Accepts a local part made of letters, digits, underscore, dot or hyphen, then an @, then one
    /// or more labels each ending in a dot, then a final suffix of 2 to 6 letters; a plus sign in
    /// the local part or a one-letter suffix makes it fail.
    /// </summary>
    public const string MailRegex = @"^[a-zA-Z0-9_\.-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,6}$";

    private List<PickerItem<CountryEnum>> _countryList;
    private string _userName;
    private string _email;
    private string _password;
    private string _confirmPassword;
    private string _firstName;
    private string _lastName;
    private string _phoneNumber;
    private IEnumerable<PhoneNumber> _phoneNumbers;
    private string _address;
    private string _city;
    private int? _zipcode;
    private CountryEnum _countryEnum;
    private bool _accept;
    /// <summary>
    /// Created up front so the validators and CreateAccount can add to it without a null check;
    /// ValidateStep clears it at the start of each call.
    /// </summary>
    private ObservableCollection<string> _validationErrors = new();
    private AccountCreationStep _step;
    private PickerItem<CountryEnum> _selectedCountry;
    private string _zipstr;
    private bool _hasInternet;
    private IEnumerable<string> _creationErrors;

    public CreateAccountViewModel()
    {
        // Every validity flag starts true so no field is shown as invalid before the user first
        // tries to advance.
        IsEmailValid = true;
        IsPasswordValid = true;
        IsUserNameValid = true;
        IsFirstNameValid = true;
        IsLastNameValid = true;
        IsCityValid = true;
        IsZipcodeValid = true;
    }

    public void Initialize()
    {
        // Builds the country picker through the UI dispatcher from Dictionaries.CountryToString
        // and preselects France; assigning SelectedCountry also sets CountryEnum through its
        // setter, so picker and value agree from the start.
        Application.Current.Dispatcher.Dispatch(() =>
        {
            CountryList = Dictionaries.CountryToString.Select(x => new PickerItem<CountryEnum>(x.Key, x.Value))
                .ToList();
            SelectedCountry = CountryList.FirstOrDefault(x => x.Key == CountryEnum.France);
        });
    }

    [JsonIgnore]
    public List<PickerItem<CountryEnum>> CountryList
    {
        get => _countryList;
        set
        {
            if (Equals(_countryList, value))
            {
                return;
            }

            _countryList = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "u")]
    public string UserName
    {
        get => _userName;
        set
        {
            if (string.Equals(_userName, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _userName = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "m")]
    public string Email
    {
        get => _email;
        set
        {
            if (string.Equals(_email, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _email = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "p")]
    public string Password
    {
        get => _password;
        set
        {
            if (string.Equals(_password, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _password = value;
            RaisePropertyChanged();
            // Every new password is mirrored into ConfirmPassword, so the confirm value sent with
            // the form matches Password and there is no separate confirmation check.
            ConfirmPassword = value;
        }
    }

    [JsonProperty(PropertyName = "cp")]
    public string ConfirmPassword
    {
        get => _confirmPassword;
        private set
        {
            if (string.Equals(_confirmPassword, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _confirmPassword = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "f")]
    public string FirstName
    {
        get => _firstName;
        set
        {
            if (string.Equals(_firstName, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _firstName = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "n")]
    public string LastName
    {
        get => _lastName;
        set
        {
            if (string.Equals(_lastName, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _lastName = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Raw phone text bound to the entry; it is not serialized itself but is wrapped into
    /// PhoneNumbers by CreateAccount.
    /// </summary>
    [JsonIgnore]
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            if (string.Equals(_phoneNumber, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _phoneNumber = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "pn")]
    public IEnumerable<PhoneNumber> PhoneNumbers
    {
        get => _phoneNumbers;
        set
        {
            if (Equals(_phoneNumbers, value))
            {
                return;
            }

            _phoneNumbers = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "ad")]
    public string Address
    {
        get => _address;
        set
        {
            if (string.Equals(_address, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _address = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "c")]
    public string City
    {
        get => _city;
        set
        {
            if (string.Equals(_city, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _city = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "z")]
    public int? Zipcode
    {
        get => _zipcode;
        set
        {
            if (System.Nullable.Equals(_zipcode, value))
            {
                return;
            }

            _zipcode = value;
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "cn")]
    public CountryEnum CountryEnum
    {
        get => _countryEnum;
        set
        {
            if (_countryEnum == value)
            {
                return;
            }

            _countryEnum = value;
            // Country is computed from this value, so its change is announced alongside this
            // property's own.
            RaisePropertyChanged(nameof(Country));
            RaisePropertyChanged();
        }
    }

    [JsonProperty(PropertyName = "ac")]
    public bool Accept
    {
        get => _accept;
        set
        {
            if (_accept == value)
            {
                return;
            }

            _accept = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Current position in the flow Step1, Step2, Step3, Summary, Sending, then Success or Error,
    /// as driven by ValidateStep and PreviousStep.
    /// </summary>
    public AccountCreationStep Step
    {
        get => _step;
        set
        {
            if (_step == value)
            {
                return;
            }

            _step = value;
            RaisePropertyChanged(nameof(Step));
        }
    }

    public ObservableCollection<string> ValidationErrors
    {
        get => _validationErrors;
        set
        {
            if (Equals(_validationErrors, value))
            {
                return;
            }

            _validationErrors = value;
            RaisePropertyChanged();
        }
    }

    public PickerItem<CountryEnum> SelectedCountry
    {
        get => _selectedCountry;
        set
        {
            if (Equals(_selectedCountry, value))
            {
                return;
            }

            _selectedCountry = value;
            RaisePropertyChanged();
            // A null selection leaves CountryEnum unchanged, so clearing the picker keeps the last
            // chosen country.
            if (value != null)
            {
                CountryEnum = value.Key;
            }
        }
    }

    [JsonIgnore]
    public string Country => Dictionaries.CountryToString[CountryEnum];

    [JsonIgnore]
    public string Zipstr
    {
        get => _zipstr;
        set
        {
            if (string.Equals(_zipstr, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _zipstr = value;
            RaisePropertyChanged();
            // Each non-null change reparses Zipcode: "75001" gives 75001, "7500a" throws
            // FormatException and leaves Zipcode null, and setting null text leaves the previous
            // Zipcode as it was.
            if (value != null)
            {
                try
                {
                    Zipcode = int.Parse(Zipstr);
                }
                catch (System.FormatException)
                {
                    Zipcode = null;
                }
            }
        }
    }

    public bool HasInternet
    {
        get => _hasInternet;
        set
        {
            if (_hasInternet == value)
            {
                return;
            }

            _hasInternet = value;
            RaisePropertyChanged();
        }
    }

    public IEnumerable<string> CreationErrors
    {
        get => _creationErrors;
        set
        {
            if (Equals(_creationErrors, value))
            {
                return;
            }

            _creationErrors = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Wraps the single phone text into PhoneNumbers, sends the whole view model through the
    /// resolved account web service, and reads the outcome from that service's IsSuccess and Status
    /// afterwards. On failure it only adds messages to ValidationErrors and returns false;
    /// ValidateStep turns that result into the Error step.
    /// </summary>
    public async Task<bool> CreateAccount()
    {
        PhoneNumbers = [new PhoneNumber { Phone = PhoneNumber }];
        var accountWebService = MobileUnity.Resolve<IAccountWebService>();
        await accountWebService.CreateAccount(this);

        if (accountWebService.IsSuccess)
        {
            return true;
        }

        // Reset before the status is classified, so an earlier offline failure does not persist
        // once the server answers with a different status.
        HasInternet = true;
        // Both 503 and 404 are treated as having no connection: the offline message is added and
        // HasInternet is cleared.
        if (accountWebService.Status == HttpStatusCode.ServiceUnavailable ||
            accountWebService.Status == HttpStatusCode.NotFound)
        {
            ValidationErrors.Add(
                "Pas de connexion internet");
            HasInternet = false;
        }
        else if (accountWebService.Status == HttpStatusCode.PreconditionFailed)
        {
            // A 412 response carries a list of messages from the client, and each becomes its own
            // entry in ValidationErrors.
            foreach (var error in accountWebService.Client.GetErrorMessages().Select(x => x.Message))
            {
                ValidationErrors.Add(error);
            }
        }
        else
        {
            // Any other failure status falls back to the single message held by the service.
            var error = accountWebService.Message;
            ValidationErrors.Add(error);
        }

        return false;
    }

    /// <summary>
    /// Forward navigation returns whether the current step passed. The non-short-circuit &amp;
    /// makes every check in a step run, so all failing fields are flagged at once; for example,
    /// empty first and last names in Step1 add two messages and leave Step at Step1.
    /// </summary>
    public async Task<bool> ValidateStep()
    {
        ValidationErrors.Clear();
        bool validated;
        switch (Step)
        {
            case AccountCreationStep.Step1:
                validated = FirstNameValidation() & LastNameValidation();
                if (validated)
                {
                    Step = AccountCreationStep.Step2;
                }

                return validated;
            case AccountCreationStep.Step2:
                validated = UserNameValidation() & PasswordValidation() & EmailValidation();
                if (validated)
                {
                    Step = AccountCreationStep.Step3;
                }

                return validated;
            case AccountCreationStep.Step3:
                validated = CityValidation() & ZipcodeValidation();
                if (validated)
                {
                    Step = AccountCreationStep.Summary;
                }

                return validated;
            case AccountCreationStep.Summary:
                // Sending is set while the request is in flight, then the result selects Success
                // or Error, so Summary is never returned to automatically.
                Step = AccountCreationStep.Sending;
                validated = await CreateAccount();
                Step = validated ? AccountCreationStep.Success : AccountCreationStep.Error;
                return validated;
            // Sending, Success, Error or any other value has nothing to validate and reports true
            // without moving.
            default:
                return true;
        }
    }

    /// <summary>
    /// Moves one step back and returns false. At Step1 it returns true without changing Step,
    /// meaning there is no earlier step. From Sending, Success, Error or any other step it throws
    /// ArgumentOutOfRangeException, so callers must not go back once the summary has been sent.
    /// </summary>
    public bool PreviousStep()
    {
        switch (Step)
        {
            case AccountCreationStep.Step1:
                return true;
            case AccountCreationStep.Step2:
                Step = AccountCreationStep.Step1;
                break;
            case AccountCreationStep.Step3:
                Step = AccountCreationStep.Step2;
                break;
            case AccountCreationStep.Summary:
                Step = AccountCreationStep.Step3;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return false;
    }

    /// <summary>
    /// Skips validation entirely, so any step can be reached whatever the field values.
    /// </summary>
    public void GoToStep(AccountCreationStep step)
    {
        Step = step;
    }

    public bool IsFirstNameValid
    {
        get => _isFirstNameValid;
        set
        {
            if (_isFirstNameValid == value)
            {
                return;
            }

            _isFirstNameValid = value;
            RaisePropertyChanged();
        }
    }

    public bool IsLastNameValid
    {
        get => _isLastNameValid;
        set
        {
            if (_isLastNameValid == value)
            {
                return;
            }

            _isLastNameValid = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Requires at least 6 characters; for example, "abcdef" passes while "abcd", empty or null
    /// fail. On failure it also sets UserNameErrorMessage for display next to the field.
    /// </summary>
    private bool UserNameValidation()
    {
        if (!string.IsNullOrEmpty(UserName) && UserName.Length >= 6)
        {
            IsUserNameValid = true;
            return true;
        }

        UserNameErrorMessage = "L'identifiant doit faire au moins 6 caractères.";
        if (!IsUserNameValid)
        {
            ValidationErrors.Add("L'identifiant doit faire au moins 6 caractères.");
        }

        IsUserNameValid = false;
        return false;
    }
    private bool PasswordValidation()
    {
        // Null and empty are rejected by the first test before Length is read; otherwise at least
        // 6 characters are needed.
        IsPasswordValid = !string.IsNullOrEmpty(Password) && Password.Length >= 6;
        if (!IsPasswordValid)
        {
            ValidationErrors.Add("Veuillez saisir un mot de passe d'au moins 6 caractères.");
        }

        return IsPasswordValid;
    }

    private bool EmailValidation()
    {
        // Null or empty fails before the regex runs, which matters because Regex.IsMatch throws on
        // null input.
        IsEmailValid = !string.IsNullOrEmpty(Email) && Regex.IsMatch(Email, MailRegex);
        if (!IsEmailValid)
        {
            ValidationErrors.Add("Votre adresse mail ne semble pas valide.");
        }

        return IsEmailValid;
    }

    private bool FirstNameValidation()
    {
        // Only null or empty is rejected, so a name made of spaces passes; the same holds for the
        // last name and the city.
        IsFirstNameValid = !string.IsNullOrEmpty(FirstName);
        if (!IsFirstNameValid)
        {
            ValidationErrors.Add("Veuillez saisir votre prénom.");
        }

        return IsFirstNameValid;
    }

    private bool LastNameValidation()
    {
        IsLastNameValid = !string.IsNullOrEmpty(LastName);
        if (!IsLastNameValid)
        {
            ValidationErrors.Add("Veuillez saisir votre nom.");
        }

        return IsLastNameValid;
    }

    private bool CityValidation()
    {
        IsCityValid = !string.IsNullOrEmpty(City);
        if (!IsCityValid)
        {
            ValidationErrors.Add("Veuillez saisir votre ville.");
        }

        return IsCityValid;
    }

    private bool ZipcodeValidation()
    {
        // Accepts 1 to 100000 inclusive; a null value from unparsable text fails the pattern. For
        // example, "00000" parses to 0 and fails, while "75001" passes.
        IsZipcodeValid = Zipcode is > 0 and <= 100000;
        if (!IsZipcodeValid)
        {
            ValidationErrors.Add("Votre code postal ne semble pas valide.");
        }

        return IsZipcodeValid;
    }

    private bool _isFirstNameValid;
    private bool _isLastNameValid;
    private string _userNameErrorMessage;

    public string UserNameErrorMessage
    {
        get => _userNameErrorMessage;
        set
        {
            if (string.Equals(_userNameErrorMessage, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _userNameErrorMessage = value;
            RaisePropertyChanged();
        }
    }

    private bool _isUserNameValid;

    public bool IsUserNameValid
    {
        get => _isUserNameValid;
        set
        {
            if (_isUserNameValid == value)
            {
                return;
            }

            _isUserNameValid = value;
            RaisePropertyChanged(nameof(IsUserNameValid));
        }
    }

    private bool _isEmailValid;

    public bool IsEmailValid
    {
        get => _isEmailValid;
        set
        {
            if (_isEmailValid == value)
            {
                return;
            }

            _isEmailValid = value;
            RaisePropertyChanged();
        }
    }

    private bool _isPasswordValid;

    public bool IsPasswordValid
    {
        get => _isPasswordValid;
        set
        {
            if (_isPasswordValid == value)
            {
                return;
            }

            _isPasswordValid = value;
            RaisePropertyChanged();
        }
    }

    private bool _isCityValid;

    public bool IsCityValid
    {
        get => _isCityValid;
        set
        {
            if (_isCityValid == value)
            {
                return;
            }

            _isCityValid = value;
            RaisePropertyChanged();
        }
    }

    private bool _isZipcodeValid;

    public bool IsZipcodeValid
    {
        get => _isZipcodeValid;
        set
        {
            if (_isZipcodeValid == value)
            {
                return;
            }

            _isZipcodeValid = value;
            RaisePropertyChanged();
        }
    }
}
