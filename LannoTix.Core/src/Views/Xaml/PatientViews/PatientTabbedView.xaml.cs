/*
 * Shows one patient in tabs around a single PatientViewModel, which serves as binding context,
 * refresh-toolbar target and details-view model. The optional destination picks the opening tab,
 * and switching to the appointments or notifications tab loads that data. Appearing initializes
 * the view model.
 */
using System;
using Microsoft.Maui.Controls;
using Mobile.Core.Models.Api;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientTabbedView : CustomTabbedPage
{
	private readonly PatientViewModel _patientViewModel;

	public PatientTabbedView()
	{
		InitializeComponent();
		MobileUnity.Resolve<ITracker>().Send("App", "Patient details");
	}

	public PatientTabbedView(int id, string lastName, string firstName, NotificationRedirection destination = NotificationRedirection.Patient)
	{
		_patientViewModel = new PatientViewModel(id, lastName, firstName);
		BindingContext = _patientViewModel;
		ToolbarItems.Add(new ToolbarRefresh(_patientViewModel));

		InitializeComponent();

		// Runs after InitializeComponent, which creates the named tab pages; any other destination
		// keeps the default tab.
		switch (destination)
		{
			case NotificationRedirection.PatientAppoitments:
				CurrentPage = AppointmentsPage;
				break;
			case NotificationRedirection.PatientNotifications:
				CurrentPage = NotificationsPage;
				break;
			default:
				break;
		}

		PatientDetailsView.SetViewModel(_patientViewModel);

		// Subscribed after the starting tab is chosen, so that choice triggers no load here.
		CurrentPageChanged += OnCurrentPageChanged;
	}

	/// <summary>
	/// Tabs other than these two load nothing.
	/// </summary>
	private async void OnCurrentPageChanged(object sender, EventArgs e)
	{
		if (CurrentPage == AppointmentsPage)
		{
			await _patientViewModel.LoadAppointmentsAsync();
		}

		if (CurrentPage == NotificationsPage)
		{
			await _patientViewModel.LoadNotificationsAsync();
		}
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();
		// Runs on every appearance, not only the first.
		await _patientViewModel.Initialize();
	}

	public void SetMessage(IHaveMessages res)
	{
		this._patientViewModel.MessageBox.SetMessage(res);
	}
}
