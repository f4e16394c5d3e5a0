/*
 * Shows shareable booking QR codes for the current practitioner and for each of their offices.
 * While the page is visible the screen brightness is set to full, and the value returned by the
 * device API is restored when the page disappears. The view model is initialized on appearing.
 * Each time it reports a change to HasCodes, the panel of code items is rebuilt from the office
 * data.
 */
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QrCodeView : ContentPage
{
    private readonly QrCodeViewModel _qrCodeViewModel;
    private readonly IDeviceApi _deviceApi;
    private float _oldBrightness;

    public QrCodeView()
    {
        _deviceApi = MobileUnity.Resolve<IDeviceApi>();
        InitializeComponent();
        // The cast depends on the XAML having set a QrCodeViewModel as binding context, so it must
        // come after InitializeComponent.
        _qrCodeViewModel = (QrCodeViewModel)BindingContext;
        _qrCodeViewModel.PropertyChanged += QrCodeViewModel_PropertyChanged;
    }

    protected override async void OnAppearing()
    {
        // The value returned here is stored so OnDisappearing can pass it back.
        _oldBrightness = _deviceApi.SetBrightness(1.0f);
        await _qrCodeViewModel.Initialize();
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _deviceApi.SetBrightness(_oldBrightness);
        base.OnDisappearing();
    }

    private void QrCodeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(QrCodeViewModel.HasCodes))
        {
            SetQrCodes();
        }

    }

    private void SetQrCodes()
    {
        // Clearing first means a rebuild, or a change to no codes, leaves no earlier items behind.
        QrCodesPanel.Children.Clear();
        var office = _qrCodeViewModel.Office;
        if (!_qrCodeViewModel.HasCodes || office == null) return;

        var physician = office.GetCurrent();
        var seoName = physician.SeoName;

        // The practitioner item is added only when the SEO name is non-empty, and it always comes
        // before the office items.
        if (!string.IsNullOrEmpty(seoName))
        {
            const string practitionerBaseUrl = "https://booking.example/k/";
            var url = $"{practitionerBaseUrl}{seoName}";
            var textToShare = $"Bonjour. Voici le lien pour prendre rdv sur mon profil {url} {physician.FirstName} {physician.LastName}";
            QrCodesPanel.Add(new QrCodeItemView("QRCode du praticien", url, textToShare));
        }

        // Adds one item per office, with a URL made of the office base URL followed by the office
        // id; id 12 ends in cab/12.
        if (office.AllOffices?.Any() == true)
        {
            foreach (var officeApi in office.AllOffices)
            {
                const string cabBaseUrl = "https://booking.example/cab/";
                var officeUrl = $"{cabBaseUrl}{officeApi.Id}";
                var officeTextToShare = $"Bonjour. Voici le lien pour prendre rdv au cabinet {officeUrl} {officeApi.Name} {physician.FirstName} {physician.LastName}";
                QrCodesPanel.Add(new QrCodeItemView($"Cabinet : {officeApi.Name}", officeUrl, officeTextToShare));
            }
        }
    }
}
