/*
 * Drives a contact page through three panels (form, sending, result) that ShowVisualElement swaps
 * between. SetType builds the view model and titles, and the send handler validates, sends while
 * animating, then shows a success or error result with matching buttons. Picto animations finish
 * before the result texts change, and the buttons animate last.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Views.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ContactView : ContentPageBase, IContactPage
{

    /// <summary>
    /// The sending picto enters from -150 and, on success, leaves toward +150.
    /// </summary>
    private const int SendingTranslationX = 150;

    /// <summary>
    /// Two thirds of App.AnimationSpeed with integer division, so a speed of 250 gives 500/3 = 166.
    /// </summary>
    protected readonly int TransitionDelay = (2 * App.AnimationSpeed) / 3;

#region Public Methods

    /// <summary>
    /// Set by SetType and read by the send handler, so SetType must run before sending.
    /// </summary>
    private ContactViewModel _contactVm;

    public ContactView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each call replaces the view model and binding context; any type other than Bug or Idea gets
    /// the title "Contact".
    /// </summary>
    public void SetType(ContactType type)
    {
        _contactVm = new ContactViewModel(type);

        BindingContext = _contactVm;

        string title = type switch
        {
            ContactType.Bug => "Un bug?",
            ContactType.Idea => "Une idée?",
            _ => "Contact"
        };

        Title = title;
        TitleLabel.Text = title;
    }

#endregion

#region Button click

    private async void CloseButton_OnClicked(object sender, System.EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private void EditFormButton_OnClicked(object sender, System.EventArgs e)
    {
        ShowVisualElement(ContactForms);
    }

    private async void SendButton_OnClicked(object sender, System.EventArgs e)
    {
        // An invalid form returns to the form panel without sending anything.
        if (!_contactVm.ValidateForm())
        {
            ShowVisualElement(ContactForms);
            return;
        }

        if (await SendContactAndAnimateIn())
        {
            await AnimateSendingPictoWhenSuccess();

            ResultLabel.Text = "Envoi réussi!";
            SubResultLabel.Text = "Merci de votre participation.";

            await AnimateButtonsWhenSuccess();
        }
        else
        {
            await AnimateSendingPictoWhenError();

            ResultLabel.Text = "L'envoi n'a malheureusement pas pu aboutir.";
            SubResultLabel.Text = string.Empty;

            await AnimateButtonsWhenError();
        }
    }

#endregion

#region Animate view

    private async Task<bool> SendContactAndAnimateIn()
    {
        // Started before the animations so the request runs during them.
        var sendMessageTask = _contactVm.SendMessage();

        SendingPicto.TranslationX = -SendingTranslationX;
        SendingPicto.Opacity = 0;

        ShowVisualElement(SendingView);

        var delayTask = Task.Delay(1500);
        var resultImageAppearTask = SendingPicto.FadeTo(1, 250);
        var resultImageTranslateTask = SendingPicto.TranslateTo(0, 0, 250, Easing.SinIn);

        // run all task in parallel
        await Task.WhenAll(sendMessageTask, resultImageAppearTask, resultImageTranslateTask, delayTask);

        // return result
        return sendMessageTask.Result;
    }

    private async Task AnimateButtonsWhenError()
    {
        // The buttons become visible at scale 0, so they are not seen until AnimateIn grows them.
        RetryButton.Scale = 0;
        EditButton.Scale = 0;
        CloseButton.Scale = 0;

        RetryButton.IsVisible = true;
        EditButton.IsVisible = true;
        CloseButton.IsVisible = true;

        await AnimateIn(RetryButton);
        await AnimateIn(EditButton);
        await AnimateIn(CloseButton);
    }

    private async Task AnimateButtonsWhenSuccess()
    {
        RetryButton.Scale = 0;
        EditButton.Scale = 0;
        CloseButton.Scale = 0;

        RetryButton.IsVisible = true;
        EditButton.IsVisible = true;
        CloseButton.IsVisible = true;

        // Retry and Edit stay at scale 0, so only Close appears.
        await AnimateIn(CloseButton);
    }

    protected async Task AnimateIn(VisualElement elem)
    {
        await Task.Delay(TransitionDelay);
        // ScaleTo is not awaited, so the next button's delay starts while this one grows,
        // staggering the buttons.
        elem.ScaleTo(1, (uint) App.AnimationSpeed, Easing.SinIn);
    }

    private async Task AnimateSendingPictoWhenError()
    {
        await AnimationHelper.Shake(SendingPicto, 40, 250);
        SuccessIcon.Opacity = 0;
        InfoIcon.Opacity = 0;

        ShowVisualElement(ResultView);

        InfoIcon.FadeTo(1, 250);
    }

    private async Task AnimateSendingPictoWhenSuccess()
    {
        // The fade runs alongside the awaited slide.
        SendingPicto.FadeTo(0, 250);
        await SendingPicto.TranslateTo(SendingTranslationX, 0, 250, Easing.SinIn);

        SuccessIcon.Opacity = 0;
        InfoIcon.Opacity = 0;

        ShowVisualElement(ResultView);

        SuccessIcon.FadeTo(1, 250);
    }

    private void ShowVisualElement(VisualElement viewToShow)
    {
        // Hides all three panels first, so only the one passed in stays visible.
        ContactForms.IsVisible = false;
        ResultView.IsVisible = false;
        SendingView.IsVisible = false;

        viewToShow.IsVisible = true;
    }

#endregion
}
