/*
 * A MAUI content view that lists phone entries and keeps them in step with appointment data.
 * Setting PhoneNumbers clears and rebuilds the child PhoneView controls, holds them both in the
 * PhoneList layout and in PhoneViews, and either sets the title text or shows the no-phone label.
 * A change to Appointment, Appointments or HasAppointments calls Update on each existing
 * PhoneView, so it has an effect only after phone views exist. TriggerLoadAppointments raises
 * LoadAppointments on request.
 */
using Microsoft.Maui.Graphics;
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Core.Views.UserControls;
public partial class PhonePanel: ContentView
{
	public PhonePanel()
	{
		InitializeComponent();
	}

    public event EventHandler LoadAppointments;

    /// <summary>
    /// Raises LoadAppointments with empty event data; nothing happens when no handler is attached.
    /// </summary>
    public void TriggerLoadAppointments()
    {
        LoadAppointments?.Invoke(this, EventArgs.Empty);
    }

    public static readonly BindableProperty PhoneNumbersProperty = BindableProperty.Create(
		"PhoneNumbers", 
		typeof(IEnumerable<PhoneNumber>), 
		typeof(PhonePanel), 
		default(IEnumerable<PhoneNumber>), 
		BindingMode.OneWay, 
		null, 
		OnPhoneNumbersChanged, 
		null, 
		null, 
		null);

	public IEnumerable<PhoneNumber>? PhoneNumbers
	{
		get => (IEnumerable<PhoneNumber>?)GetValue(PhoneNumbersProperty);
		set
		{
			// Equals compares by reference unless the collection type overrides it, so assigning
			// the same instance again after changing its contents does not rebuild the views.
			if (Equals(PhoneNumbers, value)) return;
			SetValue(PhoneNumbersProperty, value);
			OnPropertyChanged(nameof(PhoneNumbers));
        }
	}

    public static readonly BindableProperty AppointmentProperty = BindableProperty.Create(
		"Appointment",
		typeof(Appointment),
		typeof(PhonePanel),
		default(Appointment),
		BindingMode.OneWay,
		null,
		OnAppointmentsChanged,
		null,
		null,
		null);

    public Appointment? Appointment
    {
        get => (Appointment?)GetValue(AppointmentProperty);
        set
        {
            if (Equals(Appointment, value)) return;
            SetValue(AppointmentProperty, value);
            OnPropertyChanged(nameof(Appointment));
        }
    }

    public static readonly BindableProperty AppointmentsProperty = BindableProperty.Create(
        "Appointments",
        typeof(List<Appointment>),
        typeof(PhonePanel),
        default(List<Appointment>),
        BindingMode.OneWay,
        null,
        OnAppointmentsChanged,
        null,
        null,
        null);

    public List<Appointment>? Appointments
    {
        get => (List<Appointment>?)GetValue(AppointmentsProperty);
        set
        {
            if (Equals(Appointments, value)) return;
            SetValue(AppointmentsProperty, value);
            OnPropertyChanged(nameof(Appointments));
        }
    }

    /// <summary>
    /// Shares OnAppointmentsChanged with the two appointment properties, so changing this flag also
    /// refreshes every PhoneView.
    /// </summary>
    public static readonly BindableProperty HasAppointmentsProperty = BindableProperty.Create(
    "HasAppointments",
    typeof(bool),
    typeof(PhonePanel),
    null,
    BindingMode.OneWay,
    null,
    OnAppointmentsChanged,
    null,
    null,
    null);

    public bool HasAppointments
    {
        get => (bool)GetValue(HasAppointmentsProperty);
        set
        {
            if (HasAppointments == value) return;
            SetValue(HasAppointmentsProperty, value);
            OnPropertyChanged(nameof(HasAppointments));
        }
    }


    /// <summary>
    /// Mirrors the PhoneView children added to PhoneList, so appointment changes can reach each
    /// view without walking the layout.
    /// </summary>
    List<PhoneView>? phoneViews;
    public List<PhoneView>? PhoneViews { get => phoneViews;
        set
        {
            if(object.Equals(phoneViews, value)) return;
            phoneViews = value;
            OnPropertyChanged();
        }
    }



    static void OnPhoneNumbersChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        var result = (PhonePanel)bindable;
        result.TitleLabel.Text = "Téléphone";



        IEnumerable<PhoneNumber>? phones = result.PhoneNumbers;
        // A null or empty sequence drops all views and shows NoPhoneLabel; the title keeps the
        // singular text set just above.
        if (phones is null || !phones.Any())
        {
            result.PhoneViews = null;
            result.PhoneList.Children.Clear();
            result.NoPhoneLabel.IsVisible = true;
            return;
        }
        result.NoPhoneLabel.IsVisible = false;
        // Count() enumerates the sequence again; for example two numbers give a count of 2, which
        // switches to the plural title.
        if (phones.Count() > 1)
        {
            result.TitleLabel.Text = "Téléphones";
        }
       
        result.PhoneViews = new List<PhoneView>();
        result.PhoneList.Children.Clear();
        foreach (PhoneNumber phone in phones)
        {
            // Each view gets the panel itself, the same object later passed to Update.
            var phoneView = new PhoneView(phone, result);
            result.PhoneList.Add(phoneView);
            result.PhoneViews.Add(phoneView);

        }


    }

    static void OnAppointmentsChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        var result = (PhonePanel)bindable;

        // Returns when PhoneViews is null or empty, for example before any phone numbers have been
        // set.
        if (result.PhoneViews?.Any() != true)
        {
            return;
        }
        foreach (var view in result.PhoneViews)
        {
            view.Update(result);
        }
    }
}
