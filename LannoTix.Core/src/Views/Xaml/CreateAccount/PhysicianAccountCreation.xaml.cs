/*
 * Runs a multi-step physician sign-up page that moves through step views as the view model's
 * current step changes: the old view fades out, a header icon slides right, the icon glyph is
 * swapped, then the new view fades in and the icon slides back. Button handlers ask the view model
 * to validate, go back, restart or send, then call SwitchView, which maps the step to a view and
 * icon. Every button shares one ButtonLock instance, and a one-slot semaphore serializes
 * step-driven transitions. Leaving the flow replaces the main page with the login view.
 */
using System.CodeDom.Compiler;
using System.Linq;
using LannoTix.Core.Helpers;
using LannoTix.Core.Services;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models.Ui;
using LannoTix.Core.Views.Xaml.Login;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

public partial class PhysicianAccountCreation : ContentPage
{
    readonly ViewModels.Account.CreateAccountViewModel _createAccountViewModel = null!;
    private readonly IReadOnlyList<View> _stepViews;

    /// <summary>
    /// One slot, so at most one step-driven SwitchView runs at a time; SendAccount's direct call to
    /// the two-argument SwitchView does not take it.
    /// </summary>
    private readonly SemaphoreSlim _animationSemaphoreSlim = new(1);
    public PhysicianAccountCreation()
    {
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();

        // After InitializeComponent the BindingContext must be a CreateAccountViewModel, or this
        // cast throws; Initialize runs before any button handler is wired.
        _createAccountViewModel = (ViewModels.Account.CreateAccountViewModel)BindingContext;
        _createAccountViewModel.Initialize();

        ButtonLock buttonLock = new();
        Step1ContinueButton.SetLockedActionDiscardSpam(ValidateStep, buttonLock);
        Step2ContinueButton.SetLockedActionDiscardSpam(ValidateStep, buttonLock);
        Step3ContinueButton.SetLockedActionDiscardSpam(ValidateStep, buttonLock);
        SummaryContinueButton.SetLockedActionDiscardSpam(SendAccount, buttonLock);
        SuccessContinueButton.SetLockedActionDiscardSpam(ClosePage, buttonLock);
        ErrorContinueButton.SetLockedActionDiscardSpam(GoToStep1, buttonLock);
        Step1CancelButton.SetLockedActionDiscardSpam(CancelAction, buttonLock);
        Step2CancelButton.SetLockedActionDiscardSpam(CancelAction, buttonLock);
        Step3CancelButton.SetLockedActionDiscardSpam(CancelAction, buttonLock);
        SummaryCancelButton.SetLockedActionDiscardSpam(GoToStep1, buttonLock);
        ErrorCancelButton.SetLockedActionDiscardSpam(ClosePage, buttonLock);

        // The icon starts shifted right by the header's width, so the first ShowIn slides it in to
        // 0.
        IconContainer.TranslationX = Header.Width;

        _stepViews = new List<View>()
        {
            Step1,
            Step2,
            Step3,
            Summary,
            Sending,
            Success,
            Error
        };

        foreach (View stepView in _stepViews)
        {
            if(DeviceInfo.Current.Platform == DevicePlatform.WinUI)
                stepView.MaximumWidthRequest = 400; // Limit pop-up width for windows

            // Every step view starts transparent; OnAppearing fades in Step1. SwitchView finds the
            // current view through IsVisible, not Opacity.
            stepView.Opacity = 0;
        }
    }

    private Task ClosePage()
    {
        // Returns a completed task so it fits the asynchronous action the button helper takes.
        NavigationService.SetMainPage(new LoginView());
        return Task.CompletedTask;
    }

    private async Task GoToStep1()
    {
        // Used by the error Continue and summary Cancel buttons to restart the form at the first
        // step.
        _createAccountViewModel.GoToStep(ViewModels.Account.AccountCreationStep.Step1);
        await SwitchView();
    }

    protected override async void OnAppearing()
    { 
        base.OnAppearing();
        
        await ShowIn(Step1);
    }

    private async Task CancelAction()
    {
        // When PreviousStep returns true the flow is left for the login page; otherwise the page
        // shows whatever step the view model now holds.
        if (_createAccountViewModel.PreviousStep())
            NavigationService.SetMainPage(new LoginView());
        else
            await SwitchView();
    }

    private async Task SwitchView()
    {
        await _animationSemaphoreSlim.WaitAsync();

        try
        {
            View? nextView = null;
            AwesomeCharV6 icon = AwesomeCharV6.UserMd;
            // A view is chosen only if it is not already visible; if it is, nextView stays null
            // and the two-argument SwitchView returns without animating. Any step not listed here
            // throws.
            switch (_createAccountViewModel.Step)
            {
                case ViewModels.Account.AccountCreationStep.Step1:
                    if (!Step1.IsVisible)
                    {
                        nextView = Step1;
                        icon = AwesomeCharV6.UserMd; // UserMd
                    }

                    break;
                case ViewModels.Account.AccountCreationStep.Step2:
                    if (!Step2.IsVisible)
                    {
                        nextView = Step2;
                        icon = AwesomeCharV6.Receipt; // Receipt
                    }

                    break;
                case ViewModels.Account.AccountCreationStep.Step3:
                    if (!Step3.IsVisible)
                    {
                        nextView = Step3;
                        icon = AwesomeCharV6.RectangleList;
                    }

                    break;
                case ViewModels.Account.AccountCreationStep.Summary:
                    if (!Summary.IsVisible)
                    {
                        nextView = Summary;
                        icon = AwesomeCharV6.Address;
                    }

                    break;
                case ViewModels.Account.AccountCreationStep.Success:
                    if (!Success.IsVisible)
                    {
                        nextView = Success;
                        icon = AwesomeCharV6.CheckCircle;
                    }

                    break;
                case ViewModels.Account.AccountCreationStep.Error:
                    if (!Error.IsVisible)
                    {
                        nextView = Error;
                        icon = AwesomeCharV6.TriangleExclamation; // exclamation triangle
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            await SwitchView(nextView, icon);
        }
        finally
        {
            _animationSemaphoreSlim.Release();
        }
    }
    
    private async Task SwitchView(View? nextView, AwesomeCharV6 icon)
    {
        // Captured before the null check; the first visible view in list order is treated as the
        // one to fade out.
        View? oldView = _stepViews.FirstOrDefault(x => x.IsVisible);
        if (nextView is null)
            return;
        
        double translateIconTarget = Header.Width;
        
        // The icon slide and the old view's fade run in parallel. For a 360-wide header the icon
        // moves to x=360 over 500 ms, its glyph changes, then ShowIn takes another 500 ms to bring
        // it back to 0.
        List<Task> animations = new()
        {
            IconContainer.TranslateTo(translateIconTarget, 0, 500, Easing.SinOut),
        };
        
        if (oldView is not null)
            animations.Add(oldView.SafeFadeTo(0, true, 500));
        
        await Task.WhenAll(animations);
        PageIcon.Icon = icon;
        await ShowIn(nextView);
    }

    private async Task ShowIn(View nextView)
    {
        await Task.WhenAll(new List<Task>()
        {
            nextView.SafeFadeTo(1, true, 500),
            IconContainer.TranslateTo(0, 0, 500, Easing.SinOut)
        });
    }

    /// <summary>
    /// The Sending view is shown first, then the view model's ValidateStep runs without its result
    /// being checked; the following SwitchView picks the next view from whatever step the view
    /// model holds afterwards.
    /// </summary>
    public async Task SendAccount()
    {
        await SwitchView(Sending, AwesomeCharV6.PaperPlane);
        await _createAccountViewModel.ValidateStep();
        await SwitchView();
    }

    public async Task ValidateStep()
    {
        // The view changes only when validation passes; on failure the current step stays on
        // screen.
        if (await _createAccountViewModel.ValidateStep())
            await SwitchView();
    }
}
