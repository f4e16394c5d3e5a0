/*
 * Passes taps on the floating button to any subscribers through the Tapped event.
 */
using System;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.UserControls;

public partial class FabView : Grid
{
    public event EventHandler Tapped;

    public FabView()
    {
        InitializeComponent();
    }

    private void Fab_OnTapped(object sender, EventArgs e)
    {
        Tapped?.Invoke(sender, e);
    }
}
