/*
 * Builds a page listing a patient's appointments, bound to the binding context's Appointments
 * property, and hands list selections to NavigateToAppointment.
 */
using Microsoft.Maui.Controls;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientAppointmentView : ContentPageBase
{
    private CustomList List;

    public PatientAppointmentView()
    {
        InitializeComponent();

        // This must follow InitializeComponent, because List is only created there and would still
        // be null before it.
        List.InnerListView.ItemSelected += async (s, e) => await NavigateToAppointment(s, e);

        IconImageSource = new AwesomeFontImage(AwesomeCharV6.CalendarCheck);
    }

    private void InitializeComponent()
    {
        List = new CustomList();

        Title = "Rdv";

        if (Application.Current?.Resources.TryGetValue("TemplateBase", out var template) == true)
        {
            ControlTemplate = template as ControlTemplate;
        }

        BackgroundColor = Theme.BackgroundColor;

        List.SetValue(CustomList.TitleProperty, "Rendez-vous");
        List.SetValue(CustomList.MessageProperty, "Aucun rendez-vous pour ce patient");
        List.SetBinding(CustomList.ItemSourceProperty, "Appointments");
        List.ItemTemplate = new DataTemplate(CreateAppointmentCell);

        Content = List;
    }
}
