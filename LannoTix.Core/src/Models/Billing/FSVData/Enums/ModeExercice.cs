namespace LannoTix.Core.Models.Billing.FSVData.Enums
{
    /// <summary>
    /// Values jump: 0, 1, 4 and 7.
    /// </summary>
    enum ModeExercice
    {
        /// <summary>
        ///     Libéral
        /// </summary>
        Liberal = 0,

        /// <summary>
        ///     Salarié
        /// </summary>
        Salarie = 1,

        /// <summary>
        ///     Remplaçant
        /// </summary>
        Remplacant = 4,

        /// <summary>
        ///     Bénévole
        /// </summary>
        Benevole = 7
    }
}
