/*
 * Lets a view model implementing IHaveAttachments gather attachments from the photo library, the
 * camera or the file picker. The photo and camera paths first check the runtime permission and
 * request it if needed. On refusal they show an alert and then open the device settings through
 * the resolved IDeviceApi. A cancelled pick returns without calling AddAttachment. ToLocalFileData
 * copies a picked FileResult into the app cache directory.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Local;
using IDeviceApi = Mobile.Core.Interfaces.IDeviceApi;

namespace LannoTix.Core.Extensions
{
    public static class IHaveAttachmentsExtensions
    {
        /// <summary>
        /// Copies the picked file into the cache under its own file name. File.Create truncates, so
        /// an existing cached file of that name is overwritten. Returns the bare file name together
        /// with the full path.
        /// </summary>
        public static async Task<LocalFileData> ToLocalFileData(this FileResult photo)
        {
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            if (!Path.HasExtension(newFile))
            {
                newFile = newFile + "." + Path.GetExtension(photo.FileName);
            }
            // Both streams are disposed when the block ends, so the copy is closed before its path
            // is handed out.
            using (var stream = await photo.OpenReadAsync())
            using (var newStream = File.Create(newFile))
            {
                await stream.CopyToAsync(newStream);
            }
            return new LocalFileData(Path.GetFileName(newFile), newFile);
        }

        /// <summary>
        /// Prompts only when the permission is not already granted. Only Granted counts as success,
        /// so Denied, Restricted or Limited after the request all count as refused.
        /// </summary>
        private static async Task<bool> CheckOrAskForPermission<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<TPermission>();

            return status == PermissionStatus.Granted;
        }

        // Attachment
        public static async Task PickPhoto(this IHaveAttachments vm)
        {
            if (await CheckOrAskForPermission<Permissions.Photos>())
            {
                var photo = await MediaPicker.PickPhotoAsync();
                if (photo == null)
                    return;

               await vm.AddAttachment(photo);
            }
            else
            {
                // The alert is awaited first, so settings open only after the user dismisses it.
                await Application.Current.MainPage.DisplayAlert("Permission refusé", "Impossible de sélectionner des photos.", "OK");
                await MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>().OpenSettings();
            }
        }

        public static async Task PickFile(this IHaveAttachments vm)
        {
            var options = new PickOptions
            {
                PickerTitle = "Sélectionnez un fichier"
            };
            // No permission check is made on this path; a cancelled picker yields null.
            var file = await FilePicker.Default.PickAsync(options);
            if (file == null)
                return;

            await vm.AddAttachment(file);
        }

        public static async Task TakePhoto(this IHaveAttachments vm)
        {
            if (await CheckOrAskForPermission<Permissions.Camera>())
            {
                var photo = await MediaPicker.CapturePhotoAsync();
                if (photo == null)
                    return;

                await vm.AddAttachment(photo);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Permission refusé", "Impossible de prendre des photos.", "OK");
                await MobileUnity.Resolve<IDeviceApi>().OpenSettings();
            }
        }
    }
}
