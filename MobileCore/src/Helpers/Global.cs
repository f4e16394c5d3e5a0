using Microsoft.Maui.ApplicationModel;

namespace Mobile.Core.Helpers
{
    public static class Global
    {
        /// <summary>
        /// Nom de l'application tel que le système le donne.
        /// </summary>
        public static string AppName => AppInfo.Current.Name;
    }
}
