/*
 * Code-behind that keeps the binding context as a SyncVerificationViewModel and sends button
 * clicks to it: driver install, retry and data-file upload.
 */
using Mobile.Core.Models.Api;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.ViewModels.Sync;

namespace LannoTix.Core.Views.WPF.SyncViews;

public partial class SyncVerificationView
{
    private SyncVerificationViewModel? _syncVerificationViewModel;

    public SyncVerificationView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        // A null context clears the field, and any other type throws InvalidCastException.
        _syncVerificationViewModel = (SyncVerificationViewModel)BindingContext;
        base.OnBindingContextChanged();
    }

    private void DownloadOledb_OnClicked(object? sender, EventArgs e)
    {
        // True picks the OLE DB driver and false picks ODBC.
        _syncVerificationViewModel?.InstallDriver(true);
    }

    private void DownloadOdbc_OnClicked(object? sender, EventArgs e)
    {
        _syncVerificationViewModel?.InstallDriver(false);
    }

    private async void Retry_OnClicked(object? sender, EventArgs e)
    {
        await _syncVerificationViewModel!.Retry();
    }

    private async void UploadDataFilesButton_OnClicked(object? sender, EventArgs e)
    {
        if(_syncVerificationViewModel != null)
            await _syncVerificationViewModel.UploadViewModel.Upload();
    }
}
