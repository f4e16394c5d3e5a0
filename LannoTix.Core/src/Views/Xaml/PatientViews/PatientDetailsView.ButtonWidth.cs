/*
 * Picks one button width for the patient details page from the screen width, fixed when the page
 * type is first used.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Resources.Styles;
using LannoTix.Core.ViewModels.Patients;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientDetailsView : ContentPage
{
    /// <summary>
    /// Steps are 40, 56, 72 and 108; for example, a width of 400 gives 56.
    /// </summary>
    private static readonly int ButtonWidthRequest = App.ScreenWidth <= 320 ? 40 : App.ScreenWidth <= 480 ? 56 : App.ScreenWidth <= 640 ? 72 : 108;
    
}
