namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Suivi d'usage (catégorie, action, libellé, valeur).
    /// </summary>
    public interface ITracker
    {
        void Send(string category, string action, string label = null, long val = 0);
    }
}
