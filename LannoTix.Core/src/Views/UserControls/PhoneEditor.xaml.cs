/*
 * Edits one phone number, which SetPhone makes the binding context, and lets the user remove it
 * from a list it shares with other editors. SetPhone must run before the remove button is clicked,
 * because the list field stays null until then.
 */
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Converters;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.UserControls;

public partial class PhoneEditor
{
    private PhoneNumber _phoneNumber;
    private IList<PhoneNumber> _phoneNumbers;

    public PhoneEditor()
    {
        InitializeComponent();

        // On WinUI the button is given a fixed width of 50.
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            AwesomeButton.WidthRequest = 50;
        }
    }

    public void SetPhone(PhoneNumber phone, IList<PhoneNumber> phones)
    {
        BindingContext = phone;
        _phoneNumber = phone;
        _phoneNumbers = phones;
    }

    private void RemoveButton_OnClicked(object sender, EventArgs e)
    {
        // When the list is the panel's ObservableCollection, this removal raises
        // CollectionChanged, and the panel's handler then animates and removes this editor.
        _phoneNumbers.Remove(_phoneNumber);
    }

    private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
    }
}
