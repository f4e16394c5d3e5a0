/*
 * Builds in code a three-column row: a label showing the bound item next to two icon buttons whose
 * clicks go to handlers elsewhere in this view.
 */
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Services.Billing;
using LannoTix.Core.ViewModels.Billing;
using Newtonsoft.Json;
using System.Threading.Channels;

namespace LannoTix.Core.Views.Xaml.Billing;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

public partial class ReadVitaleView : ContentView, IContentPage
{
    /// <summary>
    /// Each call creates a new grid with its own controls and handler subscriptions, so no control
    /// instance is shared between rows.
    /// </summary>
    private object LoadBeneficiaireTemplate()
    {
        Label nameLabel = new Label();
        AwesomeButtonV6 patientBillingButton = new AwesomeButtonV6();
        AwesomeButtonV6 unchainPatientButton = new AwesomeButtonV6();
        Grid grid = new Grid();
        // The star column takes whatever width remains after the two auto columns size themselves
        // to their buttons, so long names cannot push the buttons off the row.
        grid.ColumnDefinitions = new ColumnDefinitionCollection() { new(GridLength.Star), new(GridLength.Auto), new(GridLength.Auto) };
        // The self path binds the text to the binding context itself rather than to one of its
        // properties.
        nameLabel.SetBinding(Label.TextProperty, new Binding(Binding.SelfPath));
        nameLabel.Margin = new Thickness(10, 8);
        // No column is set, so the label stays in column 0.
        grid.Children.Add(nameLabel);
        patientBillingButton.Icon = AwesomeCharV6.Accessible;
        Grid.SetColumn(patientBillingButton, 1);
        patientBillingButton.Margin = new Thickness(4);
        patientBillingButton.Clicked += PatientBillingButton_OnClicked;
        grid.Children.Add(patientBillingButton);
        unchainPatientButton.Icon = AwesomeCharV6.Inbox;
        Grid.SetColumn(unchainPatientButton, 2);
        unchainPatientButton.Margin = new Thickness(4);
        unchainPatientButton.Clicked += UnchainPatientButton_OnClicked;
        grid.Children.Add(unchainPatientButton);
        return grid;
    }
}
