using System;

namespace Mobile.Core
{
    /// <summary>
    /// Marque la méthode qui notifie les changements de propriétés (pour les outils d'analyse).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
