// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Keeps the subscriptions of one event and calls them on publish.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Where <see cref="ThreadOption.UIThread"/> subscribers are called; set by the aggregator.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Token == token);
            }
        }

        /// <summary>
        /// Adds a subscription. Without <paramref name="keepSubscriberReferenceAlive"/> only weak references
        /// to the targets of the action and filter are held, so the subscriber can be collected.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var token = new SubscriptionToken(Unsubscribe);
            var subscription = new Subscription(token, new DelegateReference(action, keepSubscriberReferenceAlive),
                filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive), threadOption);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }

            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (subscriptions)
            {
                var match = subscriptions.FirstOrDefault(s => s.Action.Matches(action));
                if (match != null)
                {
                    subscriptions.Remove(match);
                }
            }
        }

        protected bool InternalContains(Delegate action)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Action.Matches(action));
            }
        }

        /// <summary>
        /// Drops subscriptions whose subscriber was collected, then calls the others on their thread:
        /// <paramref name="invokeFilter"/> decides with the filter, <paramref name="invokeAction"/> calls the action.
        /// </summary>
        protected void InternalPublish(Action<Delegate> invokeAction, Func<Delegate, bool> invokeFilter)
        {
            var live = new List<(Delegate Action, Delegate Filter, ThreadOption Option)>();
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions.ToList())
                {
                    var action = subscription.Action.Target;
                    var filter = subscription.Filter?.Target;
                    if (action == null || (subscription.Filter != null && filter == null))
                    {
                        subscriptions.Remove(subscription);
                        continue;
                    }

                    live.Add((action, filter, subscription.ThreadOption));
                }
            }

            foreach (var entry in live)
            {
                Action call = () =>
                {
                    if (entry.Filter == null || invokeFilter(entry.Filter))
                    {
                        invokeAction(entry.Action);
                    }
                };

                switch (entry.Option)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => call(), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => call());
                        break;
                    default:
                        call();
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            public Subscription(SubscriptionToken token, DelegateReference action, DelegateReference filter, ThreadOption threadOption)
            {
                Token = token;
                Action = action;
                Filter = filter;
                ThreadOption = threadOption;
            }

            public SubscriptionToken Token { get; }

            public DelegateReference Action { get; }

            public DelegateReference Filter { get; }

            public ThreadOption ThreadOption { get; }
        }

        /// <summary>
        /// Holds a delegate strongly, or only its target weakly.
        /// </summary>
        private sealed class DelegateReference
        {
            private readonly Delegate strong;
            private readonly WeakReference weakTarget;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public DelegateReference(Delegate target, bool keepAlive)
            {
                // A static method has no target to lose, so it is held as is.
                if (keepAlive || target.Target == null)
                {
                    strong = target;
                }
                else
                {
                    weakTarget = new WeakReference(target.Target);
                    method = target.Method;
                    delegateType = target.GetType();
                }
            }

            /// <summary>
            /// The delegate, or null once its target was collected.
            /// </summary>
            public Delegate Target
            {
                get
                {
                    if (strong != null)
                    {
                        return strong;
                    }

                    var target = weakTarget.Target;
                    return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
                }
            }

            public bool Matches(Delegate other)
            {
                if (strong != null)
                {
                    return strong.Equals(other);
                }

                return other != null && method == other.Method && ReferenceEquals(weakTarget.Target, other.Target);
            }
        }
    }
}
