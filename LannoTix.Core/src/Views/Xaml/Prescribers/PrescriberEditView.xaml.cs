/*
 * Shows one prescriber for editing: on appearing it loads that prescriber into the view model, and
 * the validate button animates, asks the view model to update, then closes the modal.
 */
using LannoTix.Core.ViewModels.Prescribers;

namespace LannoTix.Core.Views.Xaml.Prescribers;

public partial class PrescriberEditView
{
    private readonly PrescriberEditViewModel _prescriberEditViewModel;

    private readonly int _prescriberId;

    public PrescriberEditView(int prescriberId)
    {
        _prescriberId = prescriberId;

        //Initialization
        InitializeComponent();

        // Must follow InitializeComponent, which is where the markup sets the binding context that
        // this cast expects.
        _prescriberEditViewModel = (PrescriberEditViewModel)BindingContext;
    }

    protected override async void OnAppearing()
    {
        await _prescriberEditViewModel.Initialize(_prescriberId);

        base.OnAppearing();
    }

    private async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
        await Helpers.AnimationHelper.TapButtonAnimation(sender);

        // A false result leaves the modal open.
        if(await _prescriberEditViewModel.Update())
        {
            await Navigation.PopModalAsync();
        }
    }
}
