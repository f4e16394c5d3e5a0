/*
 * Shows a popup whose entry and send action are bound to a ForgotViewModel built from the
 * constructor flag; sending animates the tapped button, then delegates to the view model.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Account;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Login;

public partial class ForgotView : PopupPage
{
    private readonly ForgotViewModel _forgotViewModel;

    public ForgotView(bool isPasswordForgotten)
    {
        _forgotViewModel = new ForgotViewModel(isPasswordForgotten);

        InitializeComponent();
        BindingContext = _forgotViewModel;

        // A false flag switches the entry to the email keyboard; otherwise its keyboard is left
        // unchanged.
        if (isPasswordForgotten is false)
        {
            FrameEntry.Keyboard = Keyboard.Email;
        }
    }

    private async void SendButton_OnClicked(object sender, EventArgs e)
    {
        // Awaited first, so Send starts only after the tap animation finishes.
        await AnimationHelper.TapButtonAnimation(sender);

        await _forgotViewModel.Send();
    }
    
    private async void CloseButton_OnClicked(object sender, EventArgs e)
    {
        // Pops the topmost modal page.
        await Navigation.PopModalAsync();
    }
}
