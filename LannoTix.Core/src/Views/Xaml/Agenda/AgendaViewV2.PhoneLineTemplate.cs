/*
 * Builds the view for one phone-line item, binding its number to the item itself and its
 * appointment properties to the data context of a grid named AppointmentInfoGrid.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaViewV2 : ContentPageBase
{
	private sealed partial class PhoneLineTemplate
	{
		internal object LoadDataTemplate()
		{
			PhoneLineView phoneLineView = new PhoneLineView();
			// Gives each created view its own name scope.
			NameScope.SetNameScope(phoneLineView, new NameScope());
			// Binding.SelfPath makes the item itself the phone number.
			phoneLineView.SetBinding(PhoneLineView.PhoneNumberProperty, new Binding(Binding.SelfPath));
			// The source is the grid element, so the path starts at its BindingContext.
			phoneLineView.SetBinding(PhoneLineView.AppointmentProperty, new Binding("BindingContext.AppointmentInfo.Appointment", source: FindAppointmentInfoGrid()));
			phoneLineView.SetBinding(PhoneLineView.NextAppointmentsProperty, new Binding("BindingContext.AppointmentInfo.NextAppointment", source: FindAppointmentInfoGrid()));
			return phoneLineView;
		}

		private object FindAppointmentInfoGrid()
		{
			// Scopes are searched in this order, and the first one holding the name wins.
			NameScope[] scopes =
			{
				_scope216, _scope209, _scope203, _scope198, _scope173, _scope167,
				_scope112, _scope103, _scope9, _scope7, _scope0
			};
			foreach (NameScope scope in scopes)
			{
				// The null-conditional skips unset scopes.
				object found = scope?.FindByName("AppointmentInfoGrid");
				if (found != null)
				{
					return found;
				}
			}
			// Loading the template fails when no scope knows the name.
			throw new XamlParseException("Can not find the object referenced by `AppointmentInfoGrid`");
		}
	}
}
