/*
 * Keeps one QuotationInfo in the static Current, loaded from a JSON file (a separate file when
 * App.IsTesting is set), and adds a Save extension that writes a QuotationInfo back to that file.
 * Initialize returns false only when the file is missing, gives defaults for an empty or
 * unparseable file, and does not reload once Current is set.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api;
using Newtonsoft.Json;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.FileSystem;
using Mobile.Core.Helpers;
using Calnotia.Billing.Models;

namespace LannoTix.Core.Models.Local
{
    internal static class QuotationInfoExtensions
    {
        private static readonly object TraceLock = new object();
        private const string Filename = "quotations.dat";
        private const string TestFilename = "test-quotations.dat";
        public static QuotationInfo Current { get; set; }

        private static string GetFileName()
        {
            return (App.IsTesting ? TestFilename : Filename);
        }
        public static bool Initialize()
        {
            lock (TraceLock)
            {
                if (Current != null) return true;

                var fileService = MobileUnity.Resolve<IFileService>();

                if (!fileService.FileExists(GetFileName()))
                {
                    Current = new QuotationInfo();
                    return false;
                }

                var content = fileService.ReadFileContent(GetFileName());

                if (string.IsNullOrEmpty(content))
                {
                    Current = new QuotationInfo();
                    return true;
                }

                try
                {
                    Current = JsonConvert.DeserializeObject<QuotationInfo>(content);
                }
                catch (JsonReaderException)
                {
                }

                if (Current == null)
                {
                    Current = new QuotationInfo();
                }

                return true;
            }
        }

        /// <summary>
        /// Serializes the instance it is called on, not Current, so saving any other QuotationInfo
        /// overwrites the file while Current still holds the old object. The lock belongs to this
        /// class alone and is separate from the one in GlobalSettings.
        /// </summary>
        public static void Save(this QuotationInfo model)
        {

            lock (TraceLock)
            {
                var fileService = MobileUnity.Resolve<IFileService>();

                var content = JsonConvert.SerializeObject(model);
                fileService.WriteOrCreate(GetFileName(), content);
            }
        }
    }
}
