using Microsoft.Maui.Controls.Internals;using Microsoft.Maui.Controls;
namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentEdit : global::Microsoft.Maui.Controls.ContentPage
{
private sealed partial class sx
{
internal object LoadDataTemplate()
{
AppointmentCheckView pttl = new AppointmentCheckView();
// A fresh scope per item keeps its element names apart from other items.
NameScope pttlScope = new NameScope();
NameScope.SetNameScope(pttl, pttlScope); return pttl;
}
}
}
