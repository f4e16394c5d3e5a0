/*
 * Collects a title and a message for a contact request of a given ContactType, checks that both
 * are filled in, and posts them with application, platform, username and version details to the
 * contact API endpoint. SendMessage validates first, then refuses to start while an earlier post
 * is still in flight, and reports success only when the response status is 200 OK.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.WebServices;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;

namespace LannoTix.Core.ViewModels;

public class ContactViewModel : PageViewModelBase
{
    private readonly ContactType _type;
    /// <summary>
    /// True while SendMessage awaits the post, so further calls in that window return false instead
    /// of sending again.
    /// </summary>
    private volatile bool _executing;

    public ContactViewModel(ContactType type)
    {
        _type = type;
        // Both flags start true, so the form shows no errors before the first validation.
        IsTitleValid = true;
        IsMessageValid = true;
    }

    private string _title;

    public string Title
    {
        get { return _title; }
        set
        {
            if (String.Equals(_title, value, StringComparison.Ordinal))
                return;
            _title = value;
            RaisePropertyChanged(nameof(Title));
        }
    }

    private string _message;

    public string Message
    {
        get { return _message; }
        set
        {
            if (String.Equals(_message, value, StringComparison.Ordinal))
                return;
            _message = value;
            RaisePropertyChanged(nameof(Message));
        }
    }

    private bool _isTitleValid;

    public bool IsTitleValid
    {
        get { return _isTitleValid; }
        set
        {
            if (_isTitleValid == value)
                return;
            _isTitleValid = value;
            RaisePropertyChanged(nameof(IsTitleValid));
        }
    }

    private bool _isMessageValid;

    public bool IsMessageValid
    {
        get { return _isMessageValid; }
        set
        {
            if (_isMessageValid == value)
                return;
            _isMessageValid = value;
            RaisePropertyChanged(nameof(IsMessageValid));
        }
    }

    private bool _testResponse;

    public bool TestResponse
    {
        get { return _testResponse; }
        set
        {
            if (_testResponse == value)
                return;
            _testResponse = value;
            RaisePropertyChanged(nameof(TestResponse));
        }
    }

    public async Task<bool> SendMessage()
    {
        // Validation runs before the in-flight check, so the error flags are updated even when the
        // call then returns false.
        if (!ValidateForm())
            return false;

        if (_executing)
            return false;

        _executing = true;

        // Username falls back to the last username in the global settings when there are no user
        // settings or their username is null.
        var model = new ContactApiModel
        {
            Application = "MonRdvKiné",
            Title = Title,
            Text = Message,
            Type = _type,
            Platform = Microsoft.Maui.Controls.Device.RuntimePlatform + " " + Microsoft.Maui.Controls.Device.Idiom,
            Username = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername,
            Version = MobileUnity.Resolve<IAppLocalInfo>().VersionName,
        };

        var res = await WebApiHelper.PostAsync(model, DataAccessLayer.ApiAccessPoint.Contact);

        _executing = false;

        // Only status 200 counts as success; any other code, including other 2xx codes, yields
        // false.
        return res.StatusCode == HttpStatusCode.OK;
    }

    public bool ValidateForm()
    {
        // Both flags are assigned before the result is combined, so an empty title and an empty
        // message are flagged together; null and "" are invalid, but whitespace passes.
        IsMessageValid = !String.IsNullOrEmpty(Message);
        IsTitleValid = !String.IsNullOrEmpty(Title);
        return IsMessageValid && IsTitleValid;
    }
}
