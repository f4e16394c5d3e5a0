namespace Mobile.Core.Views
{
    /// <summary>
    /// Le bouton d'icône, aussi sous l'espace de noms Mobile.Core.Views.
    /// </summary>
    public class AwesomeButtonV6 : AwesomeV6.AwesomeButtonV6
    {
    }
}
