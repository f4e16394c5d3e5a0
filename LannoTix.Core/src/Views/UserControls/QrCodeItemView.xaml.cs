/*
 * Shows a titled QR code for a string. The constructor fills the labels, then renders the code in
 * a WebView by running a bundled JavaScript library on inline HTML. A tap handler sends the
 * message stored at construction through the device API.
 */
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Views.MarkupExtensions;
using Newtonsoft.Json;

namespace LannoTix.Core.Views.UserControls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class QrCodeItemView
{
    private readonly string _message;

    public QrCodeItemView(string title, string data, string message)
    {
        _message = message;

        InitializeComponent();

        TitleLabel.Text = title;
        UrlLabel.Text = data;

        // This becomes the page's BaseUrl, so the relative script source "qrcode.min.js" loads
        // from the device's asset path.
        var path = MobileUnity.Resolve<IDeviceApi>().GetAssetPath();

        // This is the pixel size of the code, used for both width and height so it stays square:
        // 940 on iOS and 280 everywhere else.
        var width = 280;
        if (DeviceInfo.Platform == DevicePlatform.iOS) width = 940;

        WebView.Source = new HtmlWebViewSource
        {
            Html =
                "<div id=\"qrcode-1\" style=\"max-width:100%;\"></div>  " +
                "<script src=\"qrcode.min.js\"></script>" +
                "<script type=\"text/javascript\">" +
                "    new QRCode(document.getElementById(\"qrcode-1\"), {" +
                "        text: " + JsonConvert.ToString(data ?? string.Empty, '"', StringEscapeHandling.EscapeHtml) + "," +
                "        colorDark: \"#62B2C7\"," +
                "        colorLight: \"#ffffff\"," +
            "        correctLevel: QRCode.CorrectLevel.M," +
            $"        width: {width}," +
            $"        height: {width}," +
            "    });" +
            "</script>",
            BaseUrl = path
        };
    }

    /// <summary>
    /// The tap animation is awaited first, and then the message goes out with an empty first
    /// argument.
    /// </summary>
    private async void SmsButtonIcon_OnTapped(object sender, EventArgs e)
    {
        // Animation
        await AnimationHelper.TapButtonAnimation(sender);

        await MobileUnity.Resolve<IDeviceApi>().Text(string.Empty, _message);
    }
}
