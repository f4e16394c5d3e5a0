/*
 * Re-exports chosen AwesomeCharV6 values as named constants for shared screens; being const, they
 * compile into callers.
 */
using Mobile.Core.Views.AwesomeV6;

namespace Mobile.Core.Resources.Assets
{
    /// <summary>
    /// Icônes nommées des écrans partagés.
    /// </summary>
    public static class AwesomeIcons
    {
        public const AwesomeCharV6 User = AwesomeCharV6.User;
        public const AwesomeCharV6 EnvelopeOpen = AwesomeCharV6.EnvelopeOpen;
        public const AwesomeCharV6 MailBulk = AwesomeCharV6.MailBulk;
        public const AwesomeCharV6 Facebook = AwesomeCharV6.Facebook;
    }
}
