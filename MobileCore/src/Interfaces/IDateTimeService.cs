using System;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Horloge de l'application.
    /// </summary>
    public interface IDateTimeService
    {
        DateTime Now { get; }

        /// <summary>
        /// Heure locale sans fuseau (Kind = Unspecified), pour les dates envoyées à l'API.
        /// </summary>
        DateTime NowUnspecified { get; }
    }
}
