using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Conteneur de services de l'application : on y enregistre des types, des fabriques ou des
    /// instances, puis on les résout partout avec Resolve&lt;T&gt;().
    /// La dernière inscription d'un type remplace la précédente ; les registrations et les
    /// résolutions peuvent venir de plusieurs threads.
    /// </summary>
    public static class MobileUnity
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> Registrations = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// Chaque Resolve&lt;TFrom&gt;() construit un nouveau TTo, ses paramètres de constructeur
        /// étant eux-mêmes résolus par le conteneur.
        /// </summary>
        public static void RegisterType<TFrom, TTo>() where TTo : class, TFrom
        {
            Registrations[typeof(TFrom)] = () => Build(typeof(TTo));
        }

        /// <summary>
        /// La fabrique est appelée à chaque Resolve&lt;T&gt;().
        /// </summary>
        public static void RegisterType<T>(Func<T> factory)
        {
            Registrations[typeof(T)] = () => factory();
        }

        /// <summary>
        /// Toujours la même instance.
        /// </summary>
        public static void RegisterInstance<T>(T instance)
        {
            Registrations[typeof(T)] = () => instance;
        }

        public static bool HasRegistered<T>()
        {
            return Registrations.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Un type non enregistré est construit s'il est une classe concrète ; une interface ou une
        /// classe abstraite non enregistrée donne null.
        /// </summary>
        public static T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        private static object Resolve(Type type)
        {
            if (Registrations.TryGetValue(type, out var factory))
                return factory();

            if (type.IsClass && !type.IsAbstract)
                return Build(type);

            return null;
        }

        /// <summary>
        /// Injection par le constructeur public qui a le plus de paramètres.
        /// </summary>
        private static object Build(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(x => x.GetParameters().Length)
                .First();
            var arguments = constructor.GetParameters()
                .Select(x => Resolve(x.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
