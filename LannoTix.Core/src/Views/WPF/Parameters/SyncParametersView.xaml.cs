/*
 * Shows the synchronisation settings as a grid embedded in a parent page. The view model comes
 * from the XAML binding context, and its initialization reruns on every appearance and on each
 * retry request.
 */
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.WPF.Parameters;

public partial class SyncParametersView : Grid, IWrappedView
{
    private readonly SyncParametersViewModel _syncParametersViewModel;
    private ContentPageBase parentPage;

    public string Title => "Synchronisation";

    public ContentPageBase ParentPage
    {
        get => parentPage;
        set
        {
            // Returns early when the same page is set again, so bindings get no change
            // notification for an unchanged value.
            if (Equals(parentPage, value))
                return;

            parentPage = value;
            OnPropertyChanged();
        }
    }


    public SyncParametersView()
    {
        InitializeComponent();
        
        // The cast reads the binding context that InitializeComponent sets from the XAML, so it
        // must follow that call.
        _syncParametersViewModel = (SyncParametersViewModel)BindingContext;
    }

    public async Task OnAppearing()
    {
        await _syncParametersViewModel.Initialize();
    }

    public Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Retry from the verification view reruns the same initialization as appearing.
    /// </summary>
    private async void SyncVerificationView_OnRetryEvent(object sender, EventArgs e)
    {
        await _syncParametersViewModel.Initialize();
    }
}
