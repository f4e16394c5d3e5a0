/*
 * Shows a message banner whose look and visibility follow the MessageBoxViewModel set as its
 * BindingContext. The control subscribes to that view model's PropertyChanged: a change to Message
 * shows or hides the banner with an animation, and a change to MessageType restyles it and sets
 * the close button. Tapping or closing clears the view model, and those property changes go back
 * through the same handler. A tapped push notification with data can open a page before the banner
 * closes.
 */
using System.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels;
using Mobile.Core.Models.Api;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
// ReSharper disable InconsistentNaming

namespace LannoTix.Core.Views.UserControls;

public partial class MessageBox : ContentView
{
    // Colors
    private const string WarningColor = "#8a6d3b";
    private const string DangerColor = "#8a6d3b";
    private const string SuccessColor = "#8a6d3b";
    private const string InfoColor = "#8a6d3b";
    private const string WorkInProgressColor = "#8a6d3b";

    private bool _showCloseButton;
    private Color? _boxColor;
    private Color? _textColor;
    private MessageBoxViewModel _messageBoxViewModel;

    public MessageBox()
    {
        InitializeComponent();

        // On Windows the close button gets a fixed width of 50.
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            CloseButton.WidthRequest = 50;
        }
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Detaching from the old view model stops a replaced view model from still driving this
        // control.
        if (_messageBoxViewModel is not null)
            _messageBoxViewModel.PropertyChanged -= MessageBoxViewModelOnPropertyChanged;

        // The 'as' cast yields null for any other context type, so no handler is attached then.
        _messageBoxViewModel = BindingContext as MessageBoxViewModel;

        if (_messageBoxViewModel is not null)
            _messageBoxViewModel.PropertyChanged += MessageBoxViewModelOnPropertyChanged;
    }

    private async void MessageBoxViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MessageBoxViewModel.Message))
        {
            if (_messageBoxViewModel == null) return;

            // An empty or null Message hides the banner; any other text shows it.
            await AnimationHelper.SafeScaleAndVisibilityTo(this, !string.IsNullOrEmpty(_messageBoxViewModel.Message));
        }
        else if (e.PropertyName == nameof(MessageBoxViewModel.MessageType))
        {
            if (_messageBoxViewModel == null) return;

            // The restyle is posted to the main thread while the close-button update runs at once,
            // so the two may finish in either order.
            App.InvokeOnMainThread(SetMessageBoxColors);
            UpdateCloseButtonVisibility(_messageBoxViewModel.MessageType);
        }
    }

    private void SetMessageBoxColors()
    {
        // doit être réinitialisé dans le cas où un waitMessage est affiché
        Icon.IsVisible = true;
        ActivityIndicator.IsVisible = false;
        VerticalOptions = LayoutOptions.Start;
        Icon.AwesomeStyle = AwesomeStyleV6.solid;

        // Every kind starts from the ShowCloseButton value here; only the WorkInProgress and
        // PushNotification cases below override it.
        CloseButton.IsVisible = ShowCloseButton;
        Margin = new Thickness(0);

        // For example, Success and Validation share the same color and check icon, and
        // WorkInProgress swaps the icon for the activity indicator.
        switch (_messageBoxViewModel.MessageType)
        {
            case MessageType.Notif:
                SetColorAndIcon(WarningColor, AwesomeCharV6.square_info);
                break;
            case MessageType.Error:
                SetColorAndIcon(DangerColor, AwesomeCharV6.skull_crossbones);
                break;
            case MessageType.Warning:
                SetColorAndIcon(WarningColor, AwesomeCharV6.circle_exclamation);
                break;
            case MessageType.Success:
            case MessageType.Validation:
                SetColorAndIcon(InfoColor, AwesomeCharV6.square_check);
                break;
            case MessageType.WorkInProgress:
                SetColorAndIcon(WorkInProgressColor, AwesomeCharV6.square_info);
                Icon.IsVisible = false;
                ActivityIndicator.IsVisible = true;
                CloseButton.IsVisible = false;
                break;
            case MessageType.PushNotification:
                SetColorAndIcon("#1976D2", AwesomeCharV6.bell);
                VerticalOptions = LayoutOptions.End;
                Icon.AwesomeStyle = AwesomeStyleV6.light;
                Margin = new Thickness(0, 0, 0, 20);
                CloseButton.IsVisible = true;//Toujours visible sur une push notif
                break;
            default:
                // Any MessageType value not listed above throws here.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetColorAndIcon(string colorHex, AwesomeCharV6 icon)
    {
        // The hex string is parsed into one color, which is then applied to the border, box, text,
        // close button and icon.
        var color = Color.FromArgb(colorHex);
        BoxFrame.Stroke = color;
        BoxView.Color = color;
        MessageBoxContent.TextColor = color;
        CloseButton.TextColor = color;
        Icon.TextColor = color;
        Icon.Icon = icon;
    }

    public void UpdateCloseButtonVisibility(MessageType messageType)
    {
        // Le bouton n'est pas visible si ShowCloseButton = false ou si MessageType est WorkInProgress
        CloseButton.IsVisible = messageType is not MessageType.WorkInProgress
                                && _showCloseButton;
    }

    public bool ShowCloseButton
    {
        get => _showCloseButton;
        set
        {
            if (_showCloseButton == value) return;
            _showCloseButton = value;
            OnPropertyChanged();
            // This sets the button from the value alone and does not check the current message
            // type.
            CloseButton.IsVisible = value;
        }
    }

    public Color BoxColor
    {
        get => _boxColor;
        set
        {
            if (Equals(_boxColor, value)) return;
            _boxColor = value;
            OnPropertyChanged();
            // The background color is set here, while TextColor only changes the message text and
            // the icon.
            BackgroundColor = value;
        }
    }

    /// <summary>
    /// Icon and text color
    /// </summary>
    public Color TextColor
    {
        get => _textColor;
        set
        {
            if (Equals(_textColor, value)) return;
            _textColor = value;
            OnPropertyChanged();
            MessageBoxContent.TextColor = value;
            Icon.TextColor = value;
        }
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        // The cast assumes BindingContext is a MessageBoxViewModel.
        var vm = (MessageBoxViewModel)BindingContext;
        await Close(vm);
    }

    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        var vm = (MessageBoxViewModel)BindingContext;
        // Only a push notification that carries PushData opens a page, and only when a page is
        // resolved from that data.
        if (vm.MessageType is MessageType.PushNotification && vm.PushData is not null)
        {
            var pageToOpen = await PushNotificationHelper.GetPageToOpen(vm.PushData);
            if (pageToOpen is not null)
            {
                await Navigation.PushAsync(pageToOpen);
            }
        }

        // The banner closes whether or not a page was opened.
        await Close(vm);
    }

    private async void ToolbarOnClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private async Task Close(MessageBoxViewModel vm)
    {
        // Setting Message to null triggers the hide animation through the property handler, and
        // setting MessageType to Success restyles the banner before the direct hide below.
        vm.Title = null;
        vm.Message = null;
        vm.MessageType = MessageType.Success;
        await AnimationHelper.SafeScaleAndVisibilityTo(this, 0);
    }
}
