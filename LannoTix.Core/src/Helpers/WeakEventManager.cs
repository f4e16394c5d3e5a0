/*
 * Stores event handlers as method and weak-target pairs, so subscribing does not keep instance
 * subscribers alive. Add records a subscription and Remove deletes the matching ones. HandleEvent
 * invokes every live handler by reflection with the given parameters and prunes subscriptions
 * whose target has been collected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LannoTix.Core.Helpers
{
    public class WeakEventManager
    {
        readonly List<Subscription> _listeners = new List<Subscription>();

        struct Subscription
        {
            public readonly WeakReference Subscriber;
            public readonly MethodInfo Handler;

            public Subscription(WeakReference subscriber, MethodInfo handler)
            {
                Subscriber = subscriber;
                Handler = handler ?? throw new ArgumentNullException(nameof(handler));
            }

            public override string ToString()
            {
                var target = Subscriber?.Target;
                return target?.ToString() ?? base.ToString();
            }
        }

        public void Remove(object target, MethodInfo methodInfo)
        {
            // Walks backwards so that removing an entry does not shift entries not yet visited.
            // Matching is by target reference and method name, so a null target matches static
            // subscriptions, and same-named overloads also match.
            for (var index = _listeners.Count; index > 0; index--)
            {
                var listener = _listeners[index - 1];

                if (listener.Subscriber?.Target != target
                    || listener.Handler.Name != methodInfo.Name) continue;

                _listeners.Remove(listener);
            }
        }

        public void Add(object target, MethodInfo methodInfo)
        {
            // Static handlers have no target and are stored without a reference, so HandleEvent
            // always keeps them alive.
            _listeners.Add(new Subscription(target == null ? null : new WeakReference(target), methodInfo));
        }

        public void HandleEvent(object sender, params object[] parameters)
        {
            // Handlers are collected first and invoked only after dead entries are removed, so a
            // handler that calls Add or Remove does not change the list while it is being
            // enumerated.
            var tuplesToTrigger = new List<Tuple<object, MethodInfo>>();
            var deadSubscriptions = new List<Subscription>();

            foreach (var subscription in _listeners)
            {
                // a null subscriber indicates the subscriber is static (so subscription is always alive)
                if (subscription.Subscriber == null)
                {
                    tuplesToTrigger.Add(Tuple.Create((object)null, subscription.Handler));
                    continue;
                }

                var subscriberTarget = subscription.Subscriber.Target;
                if (subscriberTarget == null)
                {
                    deadSubscriptions.Add(subscription);
                    continue;
                }

                tuplesToTrigger.Add(Tuple.Create(subscriberTarget, subscription.Handler));
            }

            foreach (var deadSubscription in deadSubscriptions)
            {
                _listeners.Remove(deadSubscription);
            }

            foreach (var tuple in tuplesToTrigger)
            {
                // The sender is not passed on; each handler receives only the parameters array.
                tuple.Item2.Invoke(tuple.Item1, parameters);
            }
        }
    }
}
