/*
 * Split view that shows the patient debts view first, then swaps its detail content to debts or
 * patient sync depending on the tapped item.
 */
namespace LannoTix.Core.Views.WPF.SyncViews;

public partial class SyncView : SplitView
{
    private bool _isInitialized;

    public SyncView()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        // The flag loads the default debts view only on the first appearance, so coming back keeps
        // the last chosen view.
        if (!this._isInitialized)
        {
            this._isInitialized = true;
            await this.SetView<PatientDebtsView>(this.PatientToBillItem);
        }
        base.OnAppearing();
    }

    private async void PatientToBill_OnTapped(object sender, EventArgs e)
    {
        await this.SetView<PatientDebtsView>(sender);
    }

    private async void PatientToSync_OnTapped(object sender, EventArgs e)
    {
        await this.SetView<SyncPatientView>(sender);
    }
}
