namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Icônes génériques : (AwesomeCharV6)Icon.Default est AwesomeCharV6.None, l'absence d'icône.
    /// </summary>
    public enum Icon
    {
        Default = (int)AwesomeCharV6.None,
    }
}
