/*
 * A page of buttons that run the phone book service against fixed sample patients: add four
 * contacts, delete one, delete all, and add or update three. Add is the only handler that checks
 * anything first; it does nothing in the SMS app configuration and needs both contact write and
 * read permission. The other handlers resolve the service and call it directly. Sample patients
 * come from two builders whose names and numbers are derived from the id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Views.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PhoneBookView : ContentPage
{
	public PhoneBookView()
	{
		InitializeComponent();
	}

    private async void AddButton_OnClicked(object sender, EventArgs e)
    {
        // In the SMS app configuration the add action stops here, before any permission prompt.
        if (AppConfigMobile.IsSmsApp)
        {
            return;
        }

        // Write permission is requested before read, and a refusal of either ends the handler
        // without touching the phone book.
        var hasWritePermission = await RequestPermission<Permissions.ContactsWrite>();
        if (!hasWritePermission) return;

        var hasReadPermission = await RequestPermission<Permissions.ContactsRead>();
        if (!hasReadPermission) return;

        var phoneBook = MobileUnity.Resolve<IPhoneBookApi>();

        // Only patient 1 gets an email among the built patients; patient 4 is written inline so it
        // can also carry an address.
        var patientWithEmail = BuildPatient(1);
        patientWithEmail.MailAddress = "test1@mail.example";
        
        var patients = new List<Patient>
        {
            patientWithEmail,
            BuildPatient(2),
            BuildPatient(3),
            new Patient
            {
                Id = 4,
                LastName = $"Patient 1",
                FirstName = "Name 1",
                Address = "04 rue des Tests",
                PhoneNumbers = new ObservableCollection<PhoneNumber>
                {
                    new PhoneNumber{Phone = $"06 00 00 04 00"},
                    new PhoneNumber{Phone = $"06 00 00 04 01"}
                },
                MailAddress = "test4@mail.example"
            }
        };
        phoneBook.AddContacts(patients);
    }

    /// <summary>
    /// An already granted permission returns true without prompting; otherwise the user is prompted
    /// once, and the result is true only if the answer is Granted.
    /// </summary>
    private static async Task<bool> RequestPermission<T>() where T : Permissions.BasePermission, new()
    {
        if (await Permissions.CheckStatusAsync<T>() == PermissionStatus.Granted)
        {
            return true;
        }

        return await Permissions.RequestAsync<T>() == PermissionStatus.Granted;
    }

    /// <summary>
    /// The numbers embed the id zero-padded to two digits, so id 2 yields 06 00 00 02 00 and 06 00
    /// 00 02 01.
    /// </summary>
    private static Patient BuildPatient(int id)
    {
        return new Patient
        {
            Id = id,
            LastName = $"Patient {id}",
            FirstName = $"Name {id}",
            PhoneNumbers = new ObservableCollection<PhoneNumber>
            {
                new PhoneNumber{Phone = $"06 00 00 {id:00} 00"},
                new PhoneNumber{Phone = $"06 00 00 {id:00} 01"}
            }
        };
    }

    /// <summary>
    /// Uses the same ids as BuildPatient but changes the names, address, city and email, and the
    /// numbers end in 10 and 11; id 3 gives Patient 3+ and 06 00 00 03 10.
    /// </summary>
    private static Patient UpdatePatient(int id)
    {
        return new Patient
        {
            Id = id,
            LastName = $"Patient {id}+",
            FirstName = $"Name {id}+",
            Address = $"{id:00} rue des Tests 1",
            Zipcode = "38000",
            City = "Grenoble",
            PhoneNumbers = new ObservableCollection<PhoneNumber>
            {
                new PhoneNumber{Phone = $"06 00 00 {id:00} 10"},
                new PhoneNumber{Phone = $"06 00 00 {id:00} 11"}
            },
            MailAddress = $"test-{id}@mail.example"
        };
    }

    private void DeleteButton_OnClicked(object sender, EventArgs e)
    {
        var phoneBook = MobileUnity.Resolve<IPhoneBookApi>();
        // A freshly built id-2 patient, equal in content to the one the add button creates.
        var patients = new List<Patient>
        {
            BuildPatient(2)
        };
        phoneBook.DeleteContacts(patients);
    }

    private void DeleteAllButton_OnClicked(object sender, EventArgs e)
    {
        var phoneBook = MobileUnity.Resolve<IPhoneBookApi>();
        phoneBook.DeleteAllContacts();
    }

    private void UpdateButton_OnClicked(object sender, EventArgs e)
    {
        var phoneBook = MobileUnity.Resolve<IPhoneBookApi>();
        // Ids 1 to 3 match the patients the add button creates, but these carry changed data.
        var patients = new List<Patient>
        {
            UpdatePatient(1),
            UpdatePatient(2),
            UpdatePatient(3)
        };
        phoneBook.AddOrUpdateContacts(patients);
    }
}
