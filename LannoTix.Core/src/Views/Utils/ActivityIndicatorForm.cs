/*
 * Activity indicator, 24 units high, that runs and is shown only while the binding context's
 * WorkInProgress is true.
 */
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.Utils;

public class ActivityIndicatorForm : ActivityIndicator
{
    public ActivityIndicatorForm()
    {
        HeightRequest = 24;

        this.SetBinding(IsRunningProperty, "WorkInProgress");
        this.SetBinding(IsVisibleProperty, "WorkInProgress");
    }
}
