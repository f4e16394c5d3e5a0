using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

[XamlFilePath("Views\\Xaml\\CreateAccount\\PhysicianAccountCreation.xaml")]
[XamlCompilation(XamlCompilationOptions.Compile, DesignTimePath = "Views/Xaml/CreateAccount/PhysicianAccountCreation.xaml")]
public partial class PhysicianAccountCreation : ContentPage
{
}
