/*
 * Loads the physician account page's markup, then gives each page instance its own new binding
 * object as data context.
 */
using LannoTix.Core.Domain;
using LannoTix.Core.Views.Cs.CreateAccount;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

[QueryProperty("Physician", "Physician")]
public partial class PhysicianAccountCreation : ContentPage
{
    public PhysicianAccountCreation()
    {
        InitializeComponent();

        this.BindingContext = new PhysicianAccountCreationBinding();
    }
}
