namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Icônes de la catégorie météo.
    /// </summary>
    public static class Weather
    {
        public const AwesomeCharV6 Umbrella = AwesomeCharV6.Umbrella;
    }
}
