/*
 * Keeps contact messages in one local file as a JSON array. Each store call loads the whole list,
 * appends to it and writes it back; reads return an empty list when the file is absent, and
 * clearing deletes the file.
 */
using LannoTix.Core.Models.Api;
using Mobile.Core.Interfaces;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Helpers
{
    public static class LocalStorage
    {
        const string MessageFile = "messagefile";

        static readonly IFileService FileHelper = MobileUnity.Resolve<IFileService>();

        #region Messages
        public static async Task StoreMessageAsync(ContactApiModel model)
        {
            // Loading first keeps the earlier messages, since the full list is written back.
            List<ContactApiModel> data = await GetContactApiModels();
            data.Add(model);
            string content = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            FileHelper.WriteOrCreate(MessageFile, content);
        }

        public static async Task StoreMessagesAsync(IEnumerable<ContactApiModel> model)
        {
            List<ContactApiModel> data = await GetContactApiModels();
            data.AddRange(model);
            string content = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            FileHelper.WriteOrCreate(MessageFile, content);
        }

        public static async Task<IEnumerable<ContactApiModel>> GetMessagesAsync()
        {
            if (!FileHelper.FileExists(MessageFile))
                return new List<ContactApiModel>();
            string contentFile = await FileHelper.ReadFileContentAsync(MessageFile);

            // The ! operator adds no runtime check, so a file holding the JSON literal null
            // returns null.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<IEnumerable<ContactApiModel>>(contentFile)!;
        }

        public static void ClearMessages()
        {
            FileHelper.Delete(MessageFile);
        }

        private static async Task<List<ContactApiModel>> GetContactApiModels()
        {
            // Returns a mutable List so the store methods can append to it before serializing.
            return FileHelper.FileExists(MessageFile)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<List<ContactApiModel>>(await FileHelper.ReadFileContentAsync(MessageFile))!
                : [];
        }
        #endregion

    }
}
