/*
 * Code-behind for the agenda page: it wires toolbar buttons, day-view gestures and view-model
 * property changes to on-screen effects. The view model taken from the binding context holds the
 * shared state, and its PropertyChanged handler is the hub: it rebuilds the appointment action
 * buttons, slides the series panel, toggles the stats panel and refreshes the day view. Gesture
 * and button handlers mostly flip view-model properties or call its async methods and then animate
 * grids by interpolating their bottom margin. Width changes switch the info panels between a
 * side-by-side landscape layout and a stacked portrait layout. OnAppearing initializes the view
 * model once, then refreshes it on later appearances unless a handler set the skip flag.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Layouts;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaViewV2 : ContentPageBase
{
    private readonly AgendaViewModel _agendaViewModel;
    /// <summary>
    /// Shared by both toolbar buttons, so a second tap on either one is ignored while a modal
    /// opened by the other is still being pushed.
    /// </summary>
    private bool _lockButton;
    private bool _lockStatsButton;
    private bool _isFirstAppearing = true;
    /// <summary>
    /// Starts true so the first appearance relies on Initialize and skips Refresh; the config
    /// button sets it again so that returning from the config modal does not refresh.
    /// </summary>
    private bool _skipRefresh = true;
    /// <summary>
    /// Visible heights of the appointment info grid; when hidden, its bottom margin is the negative
    /// height minus 60, e.g. -360 in portrait and -210 in landscape.
    /// </summary>
    private readonly int _infoLandScapeHeightRequest = 150;
    private readonly int _infoPortraitHeightRequest = 300;
    /// <summary>
    /// Cached orientation, updated only when a Width change flips the result of IsLandScape; the
    /// panel layout and hide offsets read this cached value.
    /// </summary>
    private bool _isLandScape;
    
    public AgendaViewV2()
    {
        // Must run first: it creates the named elements and the binding context that the cast
        // below reads.
        InitializeComponent();
        NavigationPage.SetBackButtonTitle(this, "Agenda");
        _agendaViewModel = (AgendaViewModel) BindingContext;

        // Sets the initial icon and stats-panel state without animation; later changes arrive
        // through the PropertyChanged handler with animation.
        SetToggleButton(false);

        _agendaViewModel.PropertyChanged += AgendaViewModelOnPropertyChanged;
        AddCalendarToolbarItem();

        AgendaDay.ParentPage = this;
    }

    //Calendar Button + phthysician Button
    private void AddCalendarToolbarItem()
    {
        AwesomeToolbarItemV6 toolbarPhysician = new AwesomeToolbarItemV6(AwesomeCharV6.CalendarChecked);
        toolbarPhysician.Clicked += SelectPhysician_ToolbarOnClicked;
        ToolbarItems.Add(toolbarPhysician);
        
        AwesomeToolbarItemV6 toolbarItem = new AwesomeToolbarItemV6(AwesomeCharV6.Bars);
        toolbarItem.Clicked += CalendarButton_OnClicked;
        ToolbarItems.Add(toolbarItem);
    }

    /// <summary>
    /// Reacts to the view model's change notifications; property names that have no case are
    /// ignored.
    /// </summary>
    private async void AgendaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_agendaViewModel.AgendaNavigationBarStats):
                // The navigation bar stats are refetched for the dates whenever the stats object
                // is replaced.
                await _agendaViewModel.RefreshDatesStats();
                break;
            case nameof(_agendaViewModel.AgendaColor):
                AgendaDay.Refresh();
                break;
            case nameof(_agendaViewModel.IsStatsPanelHidden):
                SetToggleButton(true);
                break;
            case nameof(_agendaViewModel.IsAppointmentSerie):
                await SerieInfoPanelPosition(_agendaViewModel.IsAppointmentSerie);
                if (_agendaViewModel.IsAppointmentSerie is false)
                {
                    // Clearing the flag stops the recording icon's fade loop at its next check,
                    // once series mode ends.
                    isBlinking = false;
                }
                break;
            case nameof(_agendaViewModel.AppointmentInfo):
                // The action buttons are rebuilt whenever a new appointment's info is loaded, e.g.
                // after a double tap.
                SetAppointmentActions();
                break;
        }
    }

    private void SetToggleButton(bool animate)
    {
        // The icon reflects the current hidden state, and the stats panel is shown when it is not
        // hidden.
        ToggleButton.Icon = _agendaViewModel.IsStatsPanelHidden ? AwesomeCharV6.A : AwesomeCharV6.Minus;
        AgendaDay.ShowStatsPanel(!_agendaViewModel.IsStatsPanelHidden, animate);
    }
    
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Initialize runs only on the first appearance; the scroll hint below is also limited to
        // it.
        if (_isFirstAppearing)
        {
            await _agendaViewModel.Initialize();
        }
        if (_skipRefresh)
        {
            _skipRefresh = false;
        }
        else
        {
            await _agendaViewModel.Refresh();
        }
        var userSettings = UserSettings.Current;
        // Plays the date-bar scroll hint once, and the saved setting keeps it from playing on
        // later launches.
        if (userSettings.AgendaNavigationBarHasScroll is false && _isFirstAppearing)
        {
            SwipeDateLayout.AnimateScroll();
            userSettings.AgendaNavigationBarHasScroll = true;
            userSettings.Save();
        }

        // Counts agenda openings until the info modal has been shown. Starting from 4, the count
        // becomes 5, the modal is pushed and AgendaInfoShowed becomes true, which stops further
        // counting; a double tap on an appointment also sets that flag.
        if (userSettings.AgendaOpenCount <= 5 && userSettings.AgendaInfoShowed is false)
        {
            userSettings.AgendaOpenCount++;
            if (userSettings.AgendaOpenCount == 5)
            {
                userSettings.AgendaInfoShowed = true;
                await Navigation.PushModalAsync(new AgendaInfo());
            }
            userSettings.Save();
        }

        SetInfoPanelOrientation();
        _isFirstAppearing = false;
    }

    protected override async void OnPropertyChanged(string? propertyName = null)
    {
        // Only Width changes are checked, and the layout is rebuilt only when the orientation
        // actually flips, not on every resize.
        if (propertyName == nameof(Width))
        {
            if (_isLandScape != IsLandScape())
            {
                _isLandScape = IsLandScape();
                SetInfoPanelOrientation();
            }
        }
        base.OnPropertyChanged(propertyName);
    }

    private bool IsLandScape()
    {
        // With a known maximum width, landscape means at least 86% of it: for a MaxWidth of 1000,
        // a width of 860 counts and 859 does not. Otherwise, a width of 600 or more, or a width
        // greater than the height, counts as landscape.
        if (App.MaxWidth != 0)
        {
            return (int)Width >= App.MaxWidth * 0.86;
        }

        return Width >= 600 || Width > Height;
    }

    private async void CalendarButton_OnClicked(object sender, EventArgs e)
    {
        if (_lockButton)
        {
            return;
        }
        _lockButton = true;
        // Returning from the config modal triggers OnAppearing, and this flag makes that call skip
        // the refresh.
        _skipRefresh = true;
        await Navigation.PushModalAsync(new AgendaConfigView(_agendaViewModel));
        _lockButton = false;
    }

    private async void SelectPhysician_ToolbarOnClicked(object sender, EventArgs e)
    {
        if (_lockButton)
        {
            return;
        }
        _lockButton = true;
        // This handler does not set the skip flag, so the agenda refreshes after the physician
        // modal closes.
        await Navigation.PushModalAsync(new AgendaSelectPhysician(_agendaViewModel));
        _lockButton = false;
    }

    private async void SwipeLayout_OnDateSelected(DateTime date)
    {
        await _agendaViewModel.DateTapped(date);
    }

    private async void ToggleButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _agendaViewModel.IsStatsPanelHidden = !_agendaViewModel.IsStatsPanelHidden;
    }

    private async void ShowActionsButton_OnClicked(object sender, EventArgs e)
    {
        // The tap animation is started but not awaited yet, so the panel switch happens while the
        // animation plays.
        var task = AnimationHelper.TapButtonAnimation(sender);
        _agendaViewModel.ShowInfoPanel = false;
        await task;
    }

    private async void ShowInfoButton_OnClicked(object sender, EventArgs e)
    {
        var task = AnimationHelper.TapButtonAnimation(sender);
        _agendaViewModel.ShowInfoPanel = true;
        await task;
    }

    private async void CloseAppointmentInfoButton_OnClicked(object sender, EventArgs e)
    {
        var task1 = AnimationHelper.TapButtonAnimation(sender);
        // Slides the info panel away at the same time as the button animation and waits for both
        // to finish.
        var task2 = AppointmentPanelPosition(false);
        await Task.WhenAll(task1, task2);   
    }

    private void SetAppointmentActions()
    {
        // Existing buttons are removed first, so a null appointment info leaves the panel empty.
        ActionsPanel.Clear();
        var appInfo = _agendaViewModel?.AppointmentInfo;
        if (appInfo is null)
        {
            return;
        }

        var app = appInfo.Appointment;

        // Each status gets its own set of buttons; a status without a case throws. Statuses that
        // still allow billing get the add-or-remove reminder toggle, while the others only offer
        // to remove an existing reminder.
        switch (app.Status)
        {
            case AppointmentStatus.Available:
                AddAction("Supprimer", AwesomeCharV6.Trash, AppointmentShortAction.Delete);
                
                if (app.IsBlocked)
                {
                    AddAction("Autoriser en ligne", AwesomeCharV6.Check, AppointmentShortAction.Unblock);
                }
                else
                {
                    AddAction("Bloquer en ligne", AwesomeCharV6.Ban, AppointmentShortAction.Block);
                }

                if (app.IsAtHome)
                {
                    AddAction("Séance au cabinet", AwesomeCharV6.HomeCircleCheck, AppointmentShortAction.AtOffice);
                }
                else
                {
                    AddAction("Séance à domicile", AwesomeCharV6.Home, AppointmentShortAction.AtHome);
                }

                break;
            case AppointmentStatus.ToBeConfirmed:
                AddBillingReminderToggle(app);
                AddAction("Confirmer", AwesomeCharV6.Check, AppointmentShortAction.Confirm);
                AddAction("Refuser", AwesomeCharV6.Ban, AppointmentShortAction.Refuse);
                break;
            case AppointmentStatus.Confirmed:
                AddBillingReminderToggle(app);
                AddAction("En salle d'attente", AwesomeCharV6.Couch, AppointmentShortAction.Waiting);
                AddAction("Présent", AwesomeCharV6.UserCheck, AppointmentShortAction.Present);
                AddAction("Absent", AwesomeCharV6.UserXmark, AppointmentShortAction.Absent);
                AddAction("Annuler", AwesomeCharV6.Ban, AppointmentShortAction.Cancel);
                break;
            case AppointmentStatus.NotConfirmed:
                AddRemoveBillingReminder(app);
                AddAction("Remettre", AwesomeCharV6.ArrowRotateLeft, AppointmentShortAction.Reset);
                break;
            case AppointmentStatus.ToBeCancelled:
                AddRemoveBillingReminder(app);
                AddAction("Confirmer l'annulation", AwesomeCharV6.Ban, AppointmentShortAction.Cancel);
                AddAction("Remettre", AwesomeCharV6.ArrowRotateLeft, AppointmentShortAction.Reset);
                break;
            case AppointmentStatus.Cancelled:
                AddRemoveBillingReminder(app);
                AddAction("Remettre", AwesomeCharV6.ArrowRotateLeft, AppointmentShortAction.Reset);
                AddAction("Masquer", AwesomeCharV6.EyeSlash, AppointmentShortAction.HideInAgenda);
                break;
            case AppointmentStatus.InWaitingRoow:
                AddBillingReminderToggle(app);
                AddAction("Présent", AwesomeCharV6.UserCheck, AppointmentShortAction.Present);
                AddAction("Absent", AwesomeCharV6.UserXmark, AppointmentShortAction.Absent);
                AddAction("Annuler", AwesomeCharV6.Ban, AppointmentShortAction.Cancel);
                break;
            case AppointmentStatus.Present:
                AddBillingReminderToggle(app);
                AddAction("Absent", AwesomeCharV6.UserXmark, AppointmentShortAction.Absent);
                AddAction("Annuler", AwesomeCharV6.Ban, AppointmentShortAction.Cancel);
                break;
            case AppointmentStatus.Absent:
                AddRemoveBillingReminder(app);
                AddAction("Remettre", AwesomeCharV6.ArrowRotateLeft, AppointmentShortAction.Reset);
                AddAction("Masquer", AwesomeCharV6.EyeSlash, AppointmentShortAction.HideInAgenda);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Offers to remove the reminder when it is set and to add one when it is not.
    /// </summary>
    private void AddBillingReminderToggle(Appointment appointment)
    {
        if (appointment.BillReminder)
        {
            AddAction("Retirer le rappel", AwesomeCharV6.BellSlash, AppointmentShortAction.RemoveToBill);
        }
        else
        {
            AddAction("Rappel de facturation", AwesomeCharV6.BellPing, AppointmentShortAction.ToBill);
        }
    }
    /// <summary>
    /// Offers only removal: when no reminder is set, no button is added.
    /// </summary>
    private void AddRemoveBillingReminder(Appointment appointment)
    {
        if (appointment.BillReminder)
        {
            AddAction("Retirer le rappel", AwesomeCharV6.BellSlash, AppointmentShortAction.RemoveToBill);
        }
    }
    private void AddAction(string text, AwesomeCharV6 icon, AppointmentShortAction action)
    {
        var button = new ButtonIcon
        {
            Title = " " + text,
            Icon = icon,
            AwesomeStyle = AwesomeStyleV6.Regular,
            BackgroundColor = Colors.Transparent,
            TextColor = MaterialHelper.EnumToColor(MaterialColorEnum.M3_Primary_30),
            IconSize = 22,
            TitleSize = 18,
            Padding = new Thickness(0, 5),
            ContentAlignement = LayoutOptions.Start
        };
        // The lambda captures the action value for this button. The info panel closes only when
        // the view model reports success, so after a failed action the panel stays open.
        button.Tapped += async (s, a) =>
        {
            var response = await _agendaViewModel.AppointmentAction(action);
            if (response)
            {
                await AppointmentPanelPosition(false);
            }
        };
        ActionsPanel.Add(button);
    }

    private async void AgendaDay_OnDoubleTapped(object sender, TimeAppointment e)
    {
        // Double taps are ignored in series mode, where taps add slots to the series instead;
        // private or missing appointments do not open the panel either.
        if (_agendaViewModel.IsAppointmentSerie)
        {
            return;
        }
        if ((e is null || e.IsPrivate) || _agendaViewModel is null)
        {
            return;
        }
        HapticFeedback.Default.Perform(HapticFeedbackType.Click);
        if (UserSettings.Current.AgendaInfoShowed is false)
        {
            UserSettings.Current.AgendaInfoShowed = true;
            UserSettings.Current.Save();
        }
        // The panel slide and the info load run at the same time; the buttons appear when the
        // loaded info raises its property change.
        await Task.WhenAll(AppointmentPanelPosition(true), _agendaViewModel.GetAppointmentInfo(e.Id));
    }

    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        
    }

    private void DoubleTapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        
    }

    private async void AppointmentInfoPanel_OnSwiped(object sender, SwipedEventArgs e)
    {
        await AppointmentPanelPosition(false);
    }

    private async Task AppointmentPanelPosition(bool show)
    {
        // The open flag is set before the animation, so a layout switch during the slide uses the
        // target state.
        AgendaDay.IsAppointmentInfoOpen = show;
        // The top margin is always set to 0, so the vertical thickness equals the current bottom
        // margin.
        var y0 = AppointmentInfoGrid.Margin.VerticalThickness;
        var y1 = show
            ? 0
            : ((_isLandScape ? -_infoLandScapeHeightRequest : -_infoPortraitHeightRequest) -60);
        // Linear interpolation from the current margin to the target. Closing in portrait from 0
        // gives -180 at d = 0.5 and -360 at d = 1, over 200 ms.
        var moveTo = new Func<double, double>((d) =>
        {
            return y0 + (y1 - y0) * d;
        });
        var action = new Action<double>((x) =>
        {
            AppointmentInfoGrid.Margin = new Thickness(0,0, 0, x);
        });
        await AnimationHelper.Transform<double>(AppointmentInfoGrid, "MoveGridTo", moveTo, action, 200, Easing.Linear);
    }

    private async void AgendaDay_OnSwiped(object sender, SwipedEventArgs e)
    {
        switch (e.Direction)
        {
            // A left swipe moves the agenda to the next period and a right swipe to the previous
            // one; up and down swipes do nothing.
            case SwipeDirection.Left:
                await _agendaViewModel.Next();
                break;
            case SwipeDirection.Right:
                await _agendaViewModel.Previous();
                break;
        }
    }

    private void SetInfoPanelOrientation()
    {
        // Landscape puts the second info panel and the series buttons in column 1 of row 0, beside
        // their partners; portrait stacks them in row 1 with both spanning two columns.
        if (_isLandScape)
        {
            AppointmentInfoGrid.HeightRequest = _infoLandScapeHeightRequest;
            // The margin is reset for the new height so that a hidden panel stays fully off-screen
            // after its height changes.
            AppointmentInfoGrid.Margin = new Thickness(0, 0, 0, AgendaDay.IsAppointmentInfoOpen ? 0 : ((-_infoLandScapeHeightRequest)-60));
            Grid.SetColumnSpan(InfoPanel1, 1);
            Grid.SetColumnSpan(InfoPanel2, 1);
            Grid.SetRow(InfoPanel2, 0);
            Grid.SetColumn(InfoPanel2, 1);
            
            Grid.SetColumnSpan(SerieTextGrid, 1);
            Grid.SetColumnSpan(SerieButtons, 1);
            Grid.SetRow(SerieButtons, 0);
            Grid.SetColumn(SerieButtons, 1);
        }
        else
        {
            AppointmentInfoGrid.HeightRequest = _infoPortraitHeightRequest;
            AppointmentInfoGrid.Margin = new Thickness(0, 0, 0, AgendaDay.IsAppointmentInfoOpen ? 0 : ((-_infoPortraitHeightRequest)-60));
            Grid.SetColumnSpan(InfoPanel1, 2);
            Grid.SetColumnSpan(InfoPanel2, 2);
            Grid.SetRow(InfoPanel2, 1);
            Grid.SetColumn(InfoPanel2, 0);
            
            Grid.SetColumnSpan(SerieTextGrid, 2);
            Grid.SetColumnSpan(SerieButtons, 2);
            Grid.SetRow(SerieButtons, 1);
            Grid.SetColumn(SerieButtons, 0);
        }
    }

    private async Task SerieInfoPanelPosition(bool show)
    {
        if (show)
        {
            // The grid is made visible before it slides in and hidden only after it has slid out
            // to -60.
            SerieInfoGrid.IsVisible = true;
        }
        var y0 = SerieInfoGrid.Margin.VerticalThickness;
        var y1 = show
            ? 0
            : -60;
        var moveTo = new Func<double, double>((d) =>
        {
            return y0 + (y1 - y0) * d;
        });
        var action = new Action<double>((x) =>
        {
            SerieInfoGrid.Margin = new Thickness(0,0, 0, x);
        });
        await AnimationHelper.Transform<double>(SerieInfoGrid, "SerieGridTo", moveTo, action, 200, Easing.Linear);
        if (show is false)
        {
            SerieInfoGrid.IsVisible = false;
        }
    }

    private async void SerieButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _agendaViewModel.StartSerie();

        // The recording icon starts blinking when series mode starts; the view-model handler stops
        // it when IsAppointmentSerie becomes false.
        StartBlinking(RecordingIcon);
    }

    private async void ShowSerieInfoButtonIcon_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushModalAsync(new SerieInfoView(_agendaViewModel.SerieInfo));
    }

    private async void StopSerieButtonIcon_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _agendaViewModel.StopSerie();
    }

    private async void AgendaDay_OnAppointmentSerieTapped(object sender, TimeAppointment e)
    {
        // Slots already marked as a new series go straight to the view model. Otherwise, empty
        // slots are ignored and non-available slots draw attention to the series label instead of
        // joining the series.
        if (e.Appointment?.IsNewSerie is not true)
        {
            if (e.Appointment == null)
            {
                return;
            }
            if (e.Status != AppointmentStatus.Available)
            {
                await AnimationHelper.FocusAnimation(SerieLabel);
                return;
            }
        }
        _agendaViewModel.UpdateSerie(e);
    }
    private bool isBlinking = false;

    private async void StartBlinking(View view)
    {
        // The guard keeps a second tap from starting a second fade loop on the same icon.
        if (isBlinking)
        {
            return;
        }

        isBlinking = true;

        // Each cycle fades out and back in over one second each. The flag is also checked between
        // the two fades, so a stop request takes effect within about one second.
        while (isBlinking)
        {
            await view.FadeTo(0, 1000);
            if (!isBlinking)
            {
                break;
            }

            await view.FadeTo(1, 1000);
        }
    }

    private void StopBlinking()
    {
        isBlinking = false;
    }
}
