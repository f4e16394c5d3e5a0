/*
 * Supplies the page with a MAUI DataTemplate that builds an AppointmentCheckView for each
 * appointment item shown.
 */
using Microsoft.Maui.Controls;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.AppointmentViews;

namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews
{
    public partial class NewSlotAddPatientView : ContentPageBase
    {
        #region constructors

        #endregion

        #region templates

        // Modèle d'affichage d'un rendez-vous
        private static DataTemplate CreateAppointmentCheckTemplate()
        {
            // The lambda runs each time the template is instantiated, so every item gets its own
            // AppointmentCheckView instead of sharing one.
            return new DataTemplate(() => new AppointmentCheckView());
        }

        #endregion
    } // fin class NewSlotAddPatientView
} // fin namespace LannoTix.Core.Views.Xaml.Agenda.NewSlotViews
