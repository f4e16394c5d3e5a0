namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Préférences clé / valeur de l'appareil.
    /// </summary>
    public interface ISettingsAccessor
    {
        void Add(string key, object value);

        /// <summary>
        /// False si la clé n'existe pas.
        /// </summary>
        bool ReadBoolean(string key);

        /// <summary>
        /// 0 si la clé n'existe pas.
        /// </summary>
        int ReadInt(string key);
    }
}
