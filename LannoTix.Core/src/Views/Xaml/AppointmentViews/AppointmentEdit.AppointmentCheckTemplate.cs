/*
 * Builds each item for a data template by creating a new AppointmentCheckView and giving it its
 * own name scope before returning it.
 */
using Microsoft.Maui.Controls.Internals;using Microsoft.Maui.Controls;
namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentEdit : global::Microsoft.Maui.Controls.ContentPage
{
private sealed partial class AppointmentCheckTemplate
{
internal object LoadDataTemplate()
{
AppointmentCheckView appointmentCheckView = new AppointmentCheckView();
NameScope nameScope = new NameScope();
// Each instance gets a separate NameScope, so named elements are looked up per item.
NameScope.SetNameScope(appointmentCheckView, nameScope); return appointmentCheckView;
}
}
}
