/*
 * A MAUI grid that sits inside a host page and holds the phone book synchronisation settings. The
 * picker, both buttons and the toggle each await a method on the view model taken from the XAML
 * binding context. When that method returns false, ShowMessage asks for contacts access through
 * ParentPage and can open the device settings. ShowMessage expects ParentPage to have been
 * assigned. OnAppearing and OnDisappearing do no work.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.Parameters;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PhoneBookParametersView : Grid, IWrappedView
{
    private readonly PhoneBookParametersViewModel _phoneBookParametersViewModel;

    /// <summary>
    /// Default Constructor
    /// </summary>
    public PhoneBookParametersView()
    {
        InitializeComponent();
        // The cast must come after InitializeComponent, because the XAML sets BindingContext
        // there; any other type makes the cast throw.
        _phoneBookParametersViewModel=(PhoneBookParametersViewModel)BindingContext;
    }

    #region IWrappedView implementation
    public string Title => "Synchronisation des contacts";
    /// <summary>
    /// Returns an already completed task, so the host can await it with no cost.
    /// </summary>
    public Task OnAppearing()
    {
        return Task.FromResult(0);
    }

    public Task OnDisappearing()
    {
        return Task.FromResult(0);
    }
    #endregion

    #region INotifyPropertyChanged 

    private ContentPageBase? _parentPage;
    public ContentPageBase? ParentPage
    {
        get => _parentPage; 
        set 
        {
            // Skips the change notification when the same page, or an equal one, is assigned
            // again.
            if (Equals(_parentPage, value)) return;
            _parentPage = value; 
            OnPropertyChanged();
        }
    }
    #endregion

    #region PickerChanged
    /// <summary>
    /// Définition du choix de synchronisation du phoneBook
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        if(_phoneBookParametersViewModel is null) return;
        
        // A false result is treated as missing contacts permission and shows the alert.
        if(!await _phoneBookParametersViewModel.SetPhoneBookSynchronization())
        {
            await ShowMessage();
        }
    }
    #endregion

    #region ButtonClicked
    private async void AddContactsButton_OnClicked(object sender, EventArgs e)
    {
        // The tap animation is awaited first, so the feedback finishes before the contacts are
        // added.
        await AnimationHelper.TapButtonAnimation(sender);
        if(!await _phoneBookParametersViewModel.AddAllContacts(true))
        {
            await ShowMessage();
        }
    }

    private async void DeleteContactsButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        if(!await _phoneBookParametersViewModel.DeleteAllContacts())
        {
            await ShowMessage();
        }
    }
    #endregion

    #region Toggled
    /// <summary>
    /// change if patients without phone are excluded from sync
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void IncludePatientWithoutPhone_OnToggled(object sender, ToggledEventArgs e)
    {
        if(_phoneBookParametersViewModel is null) return;
        
        // Either toggle direction runs ResetContacts, and a false result shows the same permission
        // alert.
        if(!await _phoneBookParametersViewModel.ResetContacts())
        {
            await ShowMessage();
        }
    }
    #endregion
    
    private async Task ShowMessage()
    {
        // DisplayAlert returns true only for the "Ouvrir les paramètres" button, so the settings
        // open only when the user picks it.
        if(!await ParentPage.DisplayAlert("Autorisation requise", "MonRdvKiné a besoin d'avoir accès à vos contacts pour synchroniser les contacts.","Ouvrir les paramètres","Fermer"))
        {
            return;
        }
        
        await MobileUnity.Resolve<IDeviceApi>().OpenSettings();
    }
}
