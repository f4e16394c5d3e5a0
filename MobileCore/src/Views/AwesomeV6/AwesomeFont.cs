namespace Mobile.Core.Views.AwesomeV6
{
    /// <summary>
    /// Icônes rangées par version de Font Awesome.
    /// </summary>
    public static class AwesomeFont
    {
        public static class V6
        {
            public const AwesomeCharV6 UserPen = AwesomeCharV6.UserPen;
        }
    }
}
