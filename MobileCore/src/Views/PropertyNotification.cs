using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Mobile.Core.Views
{
    /// <summary>
    /// Base des modèles de vue : notification des changements de propriétés.
    /// Aucune propriété publique ici : les classes dérivées sont sérialisées (API) et stockées
    /// (SQLite).
    /// </summary>
    public class PropertyNotification : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// RaisePropertyChanged(() => Message) notifie "Message".
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body is UnaryExpression unary ? unary.Operand : propertyExpression.Body;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        /// <summary>
        /// Affecte et notifie seulement si la valeur change ; renvoie true dans ce cas.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty(ref string field, string value, StringComparison comparison, [CallerMemberName] string propertyName = null)
        {
            if (string.Equals(field, value, comparison))
                return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Comme SetProperty, la notification passant par raise.
        /// </summary>
        protected bool Set<T>(T value, Action<string> raise, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            raise(propertyName);
            return true;
        }
    }
}
