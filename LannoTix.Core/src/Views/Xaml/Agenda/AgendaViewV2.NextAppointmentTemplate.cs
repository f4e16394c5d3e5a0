/*
 * Builds a data template that shows each bound item as one label joining a clock icon, the item's
 * bold start date and time, and its physician name.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.PagesBase;
using Span = Microsoft.Maui.Controls.Span;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaViewV2 : ContentPageBase
{
	/// <summary>
	/// Crée le DataTemplate pour un élément de l'agenda.
	/// </summary>
	private static DataTemplate CreateNextAppointmentTemplate()
	{
		// The factory runs each time the template is instantiated, so every item gets its own
		// spans and label.
		return new DataTemplate(() =>
		{
			var startSpan = new Span
			{
				FontAttributes = FontAttributes.Bold
			};
			// The leading space keeps the date apart from the icon, and H gives a 24-hour hour
			// with no leading zero.
			startSpan.SetBinding(Span.TextProperty, new Binding("StartDateTime", stringFormat: " {0:ddd d MMM à H:mm}"));

			var physicianSpan = new Span();
			physicianSpan.SetBinding(Span.TextProperty, new Binding("PhysicianName", stringFormat: " avec {0}"));

			return new Label
			{
				Margin = new Thickness(0, 2),
				FormattedText = new FormattedString
				{
					Spans =
					{
						new AwesomeSpanV6
						{
							Icon = Mobile.Core.Views.AwesomeV6.AwesomeCharV6.Clock
						},
						startSpan,
						physicianSpan
					}
				}
			};
		});
	}
}
