/*
 * Shows one sync trace as a page, bound to the trace and titled with its sync type.
 */
using LannoTix.Core.Models.Sync;

namespace LannoTix.Core.Views.Xaml.SyncTraceViews;

public partial class SyncTraceDetailView : ContentPage
{
    public SyncTraceDetailView(SyncTrace syncTrace)
    {
        // The trace is set as binding context before the XAML is loaded.
        BindingContext = syncTrace;

        InitializeComponent();

        Title = syncTrace.SyncType.ToString();
    }
}
