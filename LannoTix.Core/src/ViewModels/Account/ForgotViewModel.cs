/*
 * Backs a one-field recovery page that either starts a password reset from a login or sends the
 * login to an email address; the mode is chosen once by the constructor flag. The constructor
 * fills the page texts for that mode. Send posts the entry and the flag to the account web
 * service, then exposes IsSuccess together with a success text or an error message. IsBusy keeps
 * calls from overlapping and is cleared in a finally block.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using Mobile.Core.ViewModels;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;


namespace LannoTix.Core.ViewModels.Account;

public class ForgotViewModel : PageViewModelBase
{
    #region Private Fields

    /// <summary>
    /// Fixed at construction; the parameterless constructor leaves it false and also leaves every
    /// page text null.
    /// </summary>
    private readonly bool _isPassword;
    private string _title;
    private string _subTitle;
    private string _message;
    private string _placeHolder;
    private string _buttonMessage;
    private string _entryContent;
    private bool _isSuccess;
    private string _successMessage;

    #endregion

    #region Lifecycle

    public ForgotViewModel() { }
    public ForgotViewModel(bool isPassword)
    {
        _isPassword = isPassword;

        if (_isPassword)
        {
            Title = "Mot de passe oublié";
            SubTitle = "Réinitialisez votre mot de passe";
            Message =
                "Saisissez votre identifiant. Vous recevrez un mail contenant un lien pour réinitialiser votre mot de passe.";
            PlaceHolder = "Identifiant";
            ButtonMessage = "Réinitialiser";
        }
        else
        {
            Title = "Identifiant oublié";
            SubTitle = "Récupérez votre identifiant";
            Message = "Saisissez votre adresse mail pour recevoir votre identifiant.";
            PlaceHolder = "Email";
            ButtonMessage = "Récupérer l'identifiant";
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Ignored while an earlier call is still running. Messages from a previous attempt are reset
    /// first, and without a connection it shows the offline notice and never calls the service.
    /// </summary>
    public async Task Send()
    {
        if (IsBusy)
        {
            return;
        }

        MessageBox.Reset();
        if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
        {
            MessageBox.SetMessage(MessageType.NoInternet, "Connectez vous à internet", false);
            return;
        }

        try
        {
            // IsBusy is set inside try, so the finally clears it even when the service call throws
            // or the failure path returns early.
            IsBusy = true;
            var forgotModel = new ForgotModel
            {
                Content = EntryContent,
                IsPassword = _isPassword
            };
            var accountWebService = MobileUnity.Resolve<IAccountWebService>();
            await accountWebService.Forgot(forgotModel);
            IsSuccess = accountWebService.IsSuccess;
            // On failure the client's error text is shown and SuccessMessage keeps whatever it
            // held before.
            if (!IsSuccess)
            {
                ErrorMessage = accountWebService.Client.GetErrorMessage();
                return;
            }

            // In password mode the text says a link is sent only if the account was found, while
            // login mode states outright that the login was sent.
            SuccessMessage = _isPassword
                ? "Si votre compte a été trouvé, vous recevrez un lien par mail pour réinitialiser votre mot de passe."
                : "Votre identifiant vous a été envoyé par mail. Consultez votre boîte mail.";
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    public string Title
    {
        get => _title;
        set
        {
            if (string.Equals(_title, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _title = value;
            RaisePropertyChanged();
        }
    }

    public string SubTitle
    {
        get => _subTitle;
        set
        {
            if (string.Equals(_subTitle, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _subTitle = value;
            RaisePropertyChanged();
        }
    }

    public string Message
    {
        get => _message;
        set
        {
            if (string.Equals(_message, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _message = value;
            RaisePropertyChanged();
        }
    }

    public string PlaceHolder
    {
        get => _placeHolder;
        set
        {
            if (string.Equals(_placeHolder, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _placeHolder = value;
            RaisePropertyChanged();
        }
    }

    public string ButtonMessage
    {
        get => _buttonMessage;
        set
        {
            if (string.Equals(_buttonMessage, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _buttonMessage = value;
            RaisePropertyChanged();
        }
    }

    public string EntryContent
    {
        get => _entryContent;
        set
        {
            if (string.Equals(_entryContent, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _entryContent = value;
            RaisePropertyChanged();
        }
    }

    public bool IsSuccess
    {
        get => _isSuccess;
        set
        {
            if (_isSuccess == value)
            {
                return;
            }

            _isSuccess = value;
            RaisePropertyChanged(nameof(IsSuccess));
        }
    }

    public string SuccessMessage
    {
        get => _successMessage;
        set
        {
            if (string.Equals(_successMessage, value, System.StringComparison.Ordinal))
            {
                return;
            }

            _successMessage = value;
            RaisePropertyChanged();
        }
    }
}
