/*
 * A compiled-XAML grid slide that passes a button click on to subscribers through NextTapped, with
 * the slide itself as sender.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Views.Xaml.Documents.Presentation;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DocumentSlide1 : Grid
{
    public event EventHandler NextTapped;

    public DocumentSlide1()
    {
        this.InitializeComponent();
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        // When nothing is subscribed, the click is silently ignored.
        NextTapped?.Invoke(this, e);
    }
}
