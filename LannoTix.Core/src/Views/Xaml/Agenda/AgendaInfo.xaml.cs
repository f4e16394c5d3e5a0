/*
 * Code-behind for a popup page whose content comes entirely from its XAML markup.
 */
using Microsoft.Maui.Layouts;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views.UserControls;
using static Microsoft.Maui.Controls.Internals.Profile;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaInfo : PopupPage
{
    public AgendaInfo()
    {
        // Builds the controls declared in XAML; without this call the popup shows nothing.
        InitializeComponent();
    }
}
