/*
 * Shows one phone number as a grid row with buttons to call, send a plain text, send an alert
 * about an appointment, or send a summary of upcoming appointments. Three bindable properties feed
 * it, and any change to them reruns the button visibility logic in OnPropertyChanged. Each click
 * handler plays a tap animation, raises ActionCompleted, then passes the number and a message to
 * the IDeviceApi resolved from MobileUnity. Alert and summary messages are built from UserSettings
 * templates and filled in by SmsService.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
 
namespace LannoTix.Core.Views.UserControls;
 
public partial class PhoneLineView : Grid
{
	public static readonly BindableProperty AppointmentProperty =
		BindableProperty.Create(nameof(Appointment), typeof(Appointment), typeof(PhoneLineView), default(Appointment), defaultBindingMode: BindingMode.OneWay);
		
	public static readonly BindableProperty NextAppointmentsProperty =
		BindableProperty.Create(nameof(NextAppointments), typeof(List<Appointment>), typeof(PhoneLineView), default(List<Appointment>), defaultBindingMode: BindingMode.OneWay);
	
	public static readonly BindableProperty PhoneNumberProperty =
		BindableProperty.Create(nameof(PhoneNumber), typeof(PhoneNumber), typeof(PhoneLineView), default(PhoneNumber), defaultBindingMode: BindingMode.OneWay);
	
	public event EventHandler ActionCompleted;
	
	public PhoneLineView()
	{
		InitializeComponent();
	}
	
	public Appointment Appointment
	{
		set
		{
			// Equals on a List compares references, so assigning a different list with the same
			// items still updates the property and refreshes the buttons.
			if (Equals(Appointment, value))
				return;
 
			SetValue(AppointmentProperty, value);
			OnPropertyChanged(nameof(Appointment));
		}
		
		get => (Appointment) GetValue(AppointmentProperty);
	}
	
	public List<Appointment> NextAppointments
	{
		set
		{
			if (Equals(NextAppointments, value))
				return;
 
			SetValue(NextAppointmentsProperty, value);
			OnPropertyChanged(nameof(NextAppointments));
		}
		
		get => (List<Appointment>) GetValue(NextAppointmentsProperty);
	}
	
	public PhoneNumber PhoneNumber
	{
		set
		{
			if (Equals(PhoneNumber, value))
				return;
 
			SetValue(PhoneNumberProperty, value);
			OnPropertyChanged(nameof(PhoneNumber));
		}
		
		get => (PhoneNumber) GetValue(PhoneNumberProperty);
	}
	
	protected override void OnPropertyChanged(string propertyName = null)
	{
		// Matching on the name means the refresh runs for every change to these three properties,
		// whether it arrives through the CLR setter or through SetValue from a binding.
		if (propertyName is nameof(Appointment) or nameof(NextAppointments) or nameof(PhoneNumber))
		{
			if (PhoneNumber == null)
			{
				// With no number, every action is hidden, and the click handlers below depend on
				// this because they dereference PhoneNumber without checking it.
				SummaryButton.IsVisible = false;
				AlertButton.IsVisible = false;
				CommentButton.IsVisible = false;
				PhoneButton.IsVisible = false;
			}
			else
			{
				PhoneLabel.Text = PhoneNumber.Phone?.ToWhiteSpacePhone() ?? string.Empty;
				PhoneButton.IsVisible = true;
				CommentButton.IsVisible = true;
				// The alert and summary buttons follow the current Appointment and NextAppointments.
				AlertButton.IsVisible = Appointment != null;
				// A null or empty list hides the summary button, so ShowSendSummaryView is reached
				// only with at least one upcoming appointment.
				SummaryButton.IsVisible = NextAppointments?.Any() == true;
			}
		}
		
		base.OnPropertyChanged(propertyName);
	}
	
	private async void Text_OnClicked(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		var phone = PhoneNumber.Phone.ToPhone();
		// Subscribers are told before the message is handed to the device, and the phone number is
		// converted before that notification.
		ActionCompleted?.Invoke(this, e);
		await MobileUnity.Resolve<IDeviceApi>().Text(phone, "Bonjour, c'est votre kiné.");
	}
	
	private async void Alert_OnClicked(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		ActionCompleted?.Invoke(this, e);
		ShowSendAlertView();
	}
	
	private async void Phone_OnClicked(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		var phone = PhoneNumber.Phone.ToPhone();
		ActionCompleted?.Invoke(this, e);
		// The call is not awaited, so the handler finishes without waiting for the device action.
		MobileUnity.Resolve<IDeviceApi>().Phone(phone);
	}
	
	private async void Summary_OnClicked(object sender, EventArgs e)
	{
		await AnimationHelper.TapButtonAnimation(sender);
		ActionCompleted?.Invoke(this, e);
		ShowSendSummaryView();
	}
	
	private void ShowSendAlertView()
	{
		string smsText;
		// Appointments still waiting to be confirmed or cancelled get the suggestion text; every
		// other status gets the reminder text.
		if (Appointment.Status == AppointmentStatus.ToBeConfirmed || Appointment.Status == AppointmentStatus.ToBeCancelled)
			smsText = UserSettings.Current.GetSuggestionSmsText(false, false);
		else
			smsText = UserSettings.Current.GetReminderSmsText(true, Appointment, false);
		
		Appointment.SetOfficeNames();
		var fSmsText = SmsService.FormatSmsText(Appointment, smsText);
		var phone = PhoneNumber.Phone.ToPhone();
		MobileUnity.Resolve<IDeviceApi>().Text(phone, fSmsText);
	}
	
	private void ShowSendSummaryView()
	{
		var template = UserSettings.Current.LastMessageSmsSummary;
		// Both a null and an empty setting fall back to the built-in template.
		if (string.IsNullOrEmpty(template))
			template = "%%r";
		var fSmsText = SmsService.FormatSmsText(NextAppointments, template);
		var phone = PhoneNumber.Phone.ToPhone();
		MobileUnity.Resolve<IDeviceApi>().Text(phone, fSmsText);
	}
}
