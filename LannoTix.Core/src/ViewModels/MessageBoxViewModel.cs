/*
 * Holds the single banner shown to the user: a message type, a title, a text and, for push
 * notifications, the push payload. The SetMessage overloads accept a push notification, an
 * explicit type and text, a message collection or a web service result, and each ends by setting
 * the bindable properties on the main thread. A short-lived message sets a dismissal deadline and
 * starts a background task that clears the banner after 5 seconds unless the deadline has since
 * moved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Push;
using Mobile.Core.Models.Api;
using Mobile.Core.Services;
using Mobile.Core.Views;

namespace LannoTix.Core.ViewModels;

public class MessageBoxViewModel : PropertyNotification
{
    /// <summary>
    /// Shared between SetMessage and AutoDestruction; a later non-short message sets it to false,
    /// so a pending auto-clear leaves that message in place.
    /// </summary>
    private bool _shortLife;
    private DateTime _dismissDateTime;

    private MessageType _messageType;

    public MessageType MessageType
    {
        get { return _messageType; }
        set
        {
            if (_messageType == value)
                return;
            _messageType = value;
            RaisePropertyChanged(nameof(MessageType));
        }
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

    private PushNotificationDataModel _pushData;

    public PushNotificationDataModel PushData
    {
        get { return _pushData; }
        private set
        {
            if (Equals(_pushData, value))
                return;
            _pushData = value;
            RaisePropertyChanged(nameof(PushData));
        }
    }

    /// <summary>
    /// Clears only the type and the text; Title and PushData keep their previous values.
    /// </summary>
    public void Reset()
    {
        App.InvokeOnMainThread(() =>
        {
            MessageType = MessageType.None;
            Message = null;
        });
    }

    public void SetMessage(PushNotificationDataModel pushData)
    {
        // PushData is assigned on the caller's thread, while the displayed fields are set on the
        // main thread.
        PushData = pushData;
        App.InvokeOnMainThread(() =>
        {
            MessageType = MessageType.PushNotification;
            Message = pushData.Body;
            Title = pushData.Title;

            // Raised again even when the text is unchanged, so repeating the same message still
            // notifies the view.
            RaisePropertyChanged(() => Message);
        });
    }

    public void SetMessage(MessageType messageBoxMessageType, string message, bool shortLife = false)
    {
        _shortLife = shortLife;

        App.InvokeOnMainThread(() =>
        {
            MessageType = messageBoxMessageType;
            Message = message;
            // The title is cleared so a title left by an earlier push notification does not show
            // with this message.
            Title = null;

            RaisePropertyChanged(() => Message);
        });

        if (!shortLife)
            return;

        // Example: a short message at t=0 s gets a deadline of 4.9 s, and its task checks at 5 s
        // and clears the banner. If another short message arrives at t=2 s, the deadline moves to
        // 6.9 s, so the first task returns and the second one clears the banner at 7 s.
        _dismissDateTime = DateTime.Now.AddMilliseconds(4900);
        Task.Run(AutoDestruction);
    }

    public void SetMessage(IHaveMessages res)
    {
        // A null result or an empty message list is ignored.
        if (res?.Messages?.Any() != true)
            return;

        var buffer = RestServiceBase.ConcatErrors(res.Messages);
        // The highest MessageType value among the messages becomes the banner type, so the message
        // with the largest enum value decides the type.
        var type = res.Messages.Select(x => x.MessageType).Max();
        SetMessage(type, buffer);
    }

    public void SetMessage(IWebServiceBase service)
    {
        // A 304 Not Modified result is not shown as an error.
        if (service.Status == System.Net.HttpStatusCode.NotModified)
            return;

        var message = service.Client.GetErrorMessage();
        SetMessage(MessageType.Error, message);
    }

    private async void AutoDestruction()
    {
        await Task.Delay(5000);

        // The 5 s delay is always longer than the 4.9 s deadline, so only a newer message that
        // pushed the deadline forward keeps the banner.
        if (!_shortLife || _dismissDateTime > DateTime.Now)
            return;
        App.InvokeOnMainThread(() =>
        {
            Message = null;
            MessageType = MessageType.None;
        });
    }
}
