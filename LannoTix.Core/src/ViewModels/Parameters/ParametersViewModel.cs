/*
 * Drives the main settings page. The constructor derives section visibility from the device
 * platform and the AppConfigMobile app-variant flags, and reads the version name from
 * IAppLocalInfo. Contact visibility is set only once Initialize has awaited the office record from
 * OfficeRepository. DeleteCachedData reports its outcome through Message. Copy lets the user pick
 * a file, copies it into the documents folder, and then calls the file service.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PickOptions = Microsoft.Maui.Storage.PickOptions;

namespace LannoTix.Core.ViewModels.Parameters;

public class ParametersViewModel : PageViewModelBase
{
    private string _message;

    public string Message
    {
        get { return _message; }
        set
        {
            // Uses an ordinal comparison. Null equals null, so clearing an already-null message
            // doesn't notify.
            if (string.Equals(_message, value, StringComparison.Ordinal))
                return;

            _message = value;

            RaisePropertyChanged(nameof(Message));
        }
    }

    private string _version;
    public string Version
    {
        get { return _version; }
        set
        {
            if (string.Equals(_version, value, StringComparison.Ordinal))
                return;

            _version = value;

            RaisePropertyChanged(nameof(Version));
        }
    }

    private bool _showNotificationParameters;
    public bool ShowNotificationParameters
    {
        get { return _showNotificationParameters; }
        set
        {
            if (_showNotificationParameters == value)
                return;

            _showNotificationParameters = value;

            RaisePropertyChanged(nameof(ShowNotificationParameters));
        }
    }

    private bool _showContactParameters;
    public bool ShowContactParameters
    {
        get { return _showContactParameters; }
        set
        {
            if (_showContactParameters == value)
                return;

            _showContactParameters = value;

            RaisePropertyChanged(nameof(ShowContactParameters));
        }
    }

    private bool _showSmsParameters;
    public bool ShowSMSParameters
    {
        get { return _showSmsParameters; }
        set
        {
            if (_showSmsParameters == value)
                return;

            _showSmsParameters = value;

            RaisePropertyChanged(nameof(ShowSMSParameters));
        }
    }

    private bool _showDeleteCache;
    public bool ShowDeleteCache
    {
        get { return _showDeleteCache; }
        set
        {
            if (_showDeleteCache == value)
                return;

            _showDeleteCache = value;

            RaisePropertyChanged(nameof(ShowDeleteCache));
        }
    }

    private string _smsParameterName;
    public string SmsParameterName
    {
        get { return _smsParameterName; }
        set
        {
            if (string.Equals(_smsParameterName, value, StringComparison.Ordinal))
                return;

            _smsParameterName = value;

            RaisePropertyChanged(nameof(SmsParameterName));
        }
    }

    private bool _showSyncParameters;
    public bool ShowSyncParameters
    {
        get { return _showSyncParameters; }
        set
        {
            if (_showSyncParameters == value)
                return;

            _showSyncParameters = value;

            RaisePropertyChanged(nameof(ShowSyncParameters));
        }
    }

    public ParametersViewModel()
    {
        var platform = DeviceInfo.Platform;
        // The notification section appears only on iOS or Android, and only when
        // AppConfigMobile.IsNotSmsApp is set.
        ShowNotificationParameters = (platform == DevicePlatform.iOS || platform == DevicePlatform.Android) && AppConfigMobile.IsNotSmsApp;
        ShowSMSParameters = platform == DevicePlatform.iOS || platform == DevicePlatform.Android;
        ShowDeleteCache = platform == DevicePlatform.Android;
        // The "Rappels SMS" label is used only for the SMS app variant on Android; every other
        // case shows "SMS".
        SmsParameterName = AppConfigMobile.IsSmsApp && platform == DevicePlatform.Android ? "Rappels SMS" : "SMS";
        ShowSyncParameters = false;
        // The version name comes from the IAppLocalInfo implementation resolved through
        // MobileUnity.
        Version = MobileUnity.Resolve<IAppLocalInfo>().VersionName;
    }

    public async Task Initialize()
    {
        OfficePhysicians office = await MobileUnity.Resolve<OfficeRepository>().Get(false);
        // ShowContactParameters stays false until this runs. It turns true only when the office
        // has no LogoutDate and the app isn't the SMS variant.
        ShowContactParameters = !office.LogoutDate.HasValue && AppConfigMobile.IsNotSmsApp;
    }

    public void DeleteCachedData()
    {
        Message = "Traitement en cours...";

        bool result = MobileUnity.Resolve<IDeviceApi>().DeleteCache(out string message);
        // On failure, the message returned through DeleteCache's out parameter replaces the status
        // text.
        Message = result ? "Cache supprimé" : message;
    }

    public async Task Copy()
    {
        await CopyFromDownloadFolderPicker();
    }

    private static async Task CopyFromDownloadFolderPicker()
    {
        var fileType = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
        {
            { DevicePlatform.Android, new[] { "application/pdf", "text/plain", "application/zip", "*/*"  } }
        });

        var pickOptions = new PickOptions
        {
            PickerTitle = "Choisir un fichier",
            FileTypes = fileType
        };

        FileResult file = await FilePicker.Default.PickAsync(pickOptions);
        // PickAsync returns null when the user cancels, and nothing is copied in that case.
        if (file == null)
            return;

        await using Stream stream = await file.OpenReadAsync();

        string targetFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), file.FileName);
        // File.OpenWrite does not truncate an existing file. Deleting first stops a shorter new
        // file from keeping the old file's trailing bytes.
        if (File.Exists(targetFile))
            File.Delete(targetFile);

        // Both streams are declared with await using, so they are disposed only when the method
        // returns, after the file service call below.
        await using FileStream newStream = File.OpenWrite(targetFile);
        await stream.CopyToAsync(newStream);

        var fileService = MobileUnity.Resolve<IFileService>();
        fileService.GetFiles(null);
    }
}
