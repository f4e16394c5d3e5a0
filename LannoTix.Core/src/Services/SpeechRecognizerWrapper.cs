/*
 * Adds French speech dictation to an input view. The mic button toggles listening, a permission
 * panel appears when the microphone is not granted, and the panel's accept button requests
 * permission and then starts. While listening, results from the speech-to-text service are
 * appended to the editor after a separating space. A static event manager shared by every instance
 * lets each start announce itself, and any other instance that is listening stops, so only one
 * editor dictates at a time.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Media;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using LannoTix.Core.Views;
using LannoTix.Core.Views.UserControls;
using Mobile.Core.Helpers;
using Mobile.Core.Views.AwesomeV6;
using AwesomeButtonV6 = LannoTix.Core.Views.AwesomeButtonV6;
using Permissions = Microsoft.Maui.ApplicationModel.Permissions;

namespace LannoTix.Core.Services;


internal class SpeechRecognizerWrapper
{
    public PermissionPanel PermissionPanel { get; }

    public InputView InnerEditor { get; }
    public AwesomeButtonV6 MicButton { get; }
    private bool _isListening;
    private string _oldPlaceholder;
    /// <summary>
    /// Static, so the start event links all wrappers in the process.
    /// </summary>
    private static readonly Microsoft.Maui.WeakEventManager StartRecognitionManager = new Microsoft.Maui.WeakEventManager();
    private string _currentText = string.Empty;
    private readonly object _lock = new object();
    /// <summary>
    /// Editor text when listening began, plus each completed result appended to it.
    /// </summary>
    private string _previousText;

    private ISpeechToText _speechToTextInstance;

    public SpeechRecognizerWrapper(PermissionPanel permissionPanel, InputView innerEditor, AwesomeButtonV6 micButton)
    {
        PermissionPanel = permissionPanel;
        InnerEditor = innerEditor;
        MicButton = micButton;
        permissionPanel.AcceptButton.Clicked += AuthorizeButton_OnClicked;
        permissionPanel.DenyButton.Clicked += DenyButton_OnClicked;
        micButton.Clicked += MicButton_OnClicked;
        StartRecognitionEvent += OnStartRecognitionEvent;
    }

    private async void OnStartRecognitionEvent(object? sender, object? e)
    {
        // The raiser passes itself as the event argument, so the starting instance ignores its own
        // event.
        if (e == this)
        {
            return;
        }
        
        if (_isListening)
        {
            await StopRecognition();
        }
    }

    public event EventHandler<object?> StartRecognitionEvent
    {
        add => StartRecognitionManager.AddEventHandler(value, nameof(StartRecognitionEvent));
        remove => StartRecognitionManager.RemoveEventHandler(value, nameof(StartRecognitionEvent));
    }

    public void RaiseEvent()
    {
        StartRecognitionManager.HandleEvent(this, this, nameof(StartRecognitionEvent));
    }

    private ISpeechToText SpeechToTextInstance => _speechToTextInstance ??= MobileUnity.Resolve<ISpeechToText>();

    private async void MicButton_OnClicked(object? sender, EventArgs _)
    {
        if (_isListening)
        {
            await StopRecognition();
            // Restores the placeholder saved when listening began.
            InnerEditor.Placeholder = _oldPlaceholder;
            return;
        }

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            _oldPlaceholder = InnerEditor.Placeholder;
            InnerEditor.Placeholder = "Pensez à activer la saisie vocale dans vos paramètres.";
        }

        var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
        // Without permission nothing starts here; recognition begins later from the panel's accept
        // button.
        if (status != PermissionStatus.Granted)
        {
            PermissionPanel.IsVisible = true;
            return;
        }

        await StartRecognition();
    }

    private void OnRecognitionTextCompleted(object? sender, SpeechToTextRecognitionResultCompletedEventArgs e)
    {
        // The final result replaces the editor text with the snapshot plus the spaced result,
        // discarding whatever partial text updates appended. For example, a snapshot of "Bonjour"
        // and a result of "merci" give "Bonjour merci".
        var text = AddSpace(e.RecognitionResult.Text);
        InnerEditor.Text = _previousText + text;
        _previousText = InnerEditor.Text;
        _currentText = string.Empty;
    }

    private void OnRecognitionTextUpdated(object? sender, SpeechToTextRecognitionResultUpdatedEventArgs e)
    {
        // Serializes updates so _currentText and the editor text change together.
        lock (_lock)
        {
            var text = AddSpace(e.RecognitionResult);

            // Only the part not yet appended is added: if _currentText is "bon" and the spaced
            // result is "bonjour", only "jour" is appended and _currentText becomes "bonjour".
            if (text.StartsWith(_currentText))
            {
                text = text[_currentText.Length..];
            }

            if (_currentText != text)
            {
                _currentText += text;
            }

            InnerEditor.Text += text;
        }
    }

    /// <summary>
    /// Prefixes a space unless the editor already ends with a space or one of . ? , ! For example,
    /// "Bonjour" plus "merci" gives " merci", while "Bonjour," leaves "merci" as is.
    /// </summary>
    private string AddSpace(string text)
    {
        if (!InnerEditor.Text.EndsWith(" ")
            && !InnerEditor.Text.EndsWith(".")
            && !InnerEditor.Text.EndsWith("?")
            && !InnerEditor.Text.EndsWith(",")
            && !InnerEditor.Text.EndsWith("!"))
        {
            text = " " + text;
        }

        return text;
    }

    private async void AuthorizeButton_OnClicked(object? sender, EventArgs e)
    {
        var microphoneStatus = await SpeechToTextInstance.RequestPermissions();

        // A refusal keeps the panel open and shows its label.
        if (microphoneStatus == false)
        {
            PermissionPanel.PermissionLabel.IsVisible = true;
            return;
        }

        PermissionPanel.PermissionLabel.IsVisible = false;
        PermissionPanel.IsVisible = false;
        await StartRecognition();
    }

    private void DenyButton_OnClicked(object? sender, EventArgs e)
    {
        PermissionPanel.PermissionLabel.IsVisible = false;
        PermissionPanel.IsVisible = false;
    }

    private async Task StartRecognition()
    {
        _previousText = InnerEditor.Text;
        MicButton.Icon = AwesomeCharV6.Square;
        _isListening = true;
        // Handlers are attached before listening starts, so no result is missed.
        SpeechToTextInstance.RecognitionResultUpdated += OnRecognitionTextUpdated;
        SpeechToTextInstance.RecognitionResultCompleted += OnRecognitionTextCompleted;

        // Raised before StartListenAsync, so other listening wrappers stop before this one starts.
        RaiseEvent();

        // Partial results are not requested and the culture is fixed to French.
        var options = new SpeechToTextOptions
        {
            Culture = CultureInfo.GetCultureInfo("fr-FR"),
            ShouldReportPartialResults = false
        };
        await SpeechToTextInstance.StartListenAsync(options);
    }

    private async Task StopRecognition()
    {
        MicButton.Icon = AwesomeCharV6.Microphone2;
        _isListening = false;
        // Handlers are detached before StopListenAsync, so results arriving while stopping no
        // longer change this editor.
        SpeechToTextInstance.RecognitionResultUpdated -= OnRecognitionTextUpdated;
        SpeechToTextInstance.RecognitionResultCompleted -= OnRecognitionTextCompleted;
        await SpeechToTextInstance.StopListenAsync();
    }
}
