/*
 * Shows three step images on a page whose back button closes it from the modal or the navigation
 * stack.
 */
using System.CodeDom.Compiler;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class LockInBackGroundView : ContentPage
{
    /// <summary>
    /// Set by the caller to match how the page was opened; true makes the back button pop the modal
    /// stack.
    /// </summary>
    private readonly bool _shouldModal;
    public LockInBackGroundView(bool shouldModal)
    {
        _shouldModal = shouldModal;
        InitializeComponent();

        Step1Image.Source = LocalImageSource.FromFile("Optimization Samsung 5.1.jpg");
        Step2Image.Source = LocalImageSource.FromFile("Optimization Samsung 5.2.jpg");
        Step3Image.Source = LocalImageSource.FromFile("Optimization Samsung 5.3.jpg");
    }

    private async void BackButton_OnClicked(object sender, EventArgs e)
    {
        // The tap animation is awaited first, so the page closes only after it ends.
        await AnimationHelper.TapButtonAnimation(sender);
        if (_shouldModal)
        {
            await Navigation.PopModalAsync();
        } else
        {
            await Navigation.PopAsync();
        }
    }
}
