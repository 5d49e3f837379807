using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Velteza.Common.WeakReferences
{
    /// <summary>
    /// Subscribes handlers to events so that the source does not keep the handler's object alive.
    /// A handler whose object was collected is unsubscribed when the event is next raised.
    /// </summary>
    public static class WeakEventManager
    {
        /// <summary>
        /// Keyed weakly by source: each list lives as long as its source, and the table never keeps
        /// the source alive.
        /// </summary>
        private static readonly ConditionalWeakTable<object, List<IWeakSubscription>> subscriptions = new ConditionalWeakTable<object, List<IWeakSubscription>>();
        private static readonly object subscriptionsLock = new object();

        /// <summary>
        /// Subscribes <paramref name="handler"/> weakly to the event <paramref name="eventName"/> of <paramref name="source"/>.
        /// </summary>
        public static void AddWeakEventListener<TSource, TArgs>(TSource source, string eventName, EventHandler<TArgs> handler)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            // The declared type is tried before the runtime type, so a same-named event added in a
            // subclass does not shadow the declared one.
            var eventInfo = FindEvent(typeof(TSource), source.GetType(), eventName);
            if (eventInfo == null)
                throw new ArgumentException($"{source.GetType().Name} has no event \"{eventName}\".", nameof(eventName));

            // The subscription is listed before it is attached. Attaching runs outside the lock,
            // so the event's add accessor never runs while the lock is held.
            var subscription = new WeakSubscription<TArgs>(source, eventInfo, handler);
            lock (subscriptionsLock)
            {
                subscriptions.GetOrCreateValue(source).Add(subscription);
            }

            subscription.Attach();
        }

        /// <summary>
        /// Unsubscribes <paramref name="handler"/> from every event of <paramref name="source"/> it was added to.
        /// </summary>
        public static void RemoveWeakEventListener<TSource, TArgs>(TSource source, EventHandler<TArgs> handler)
        {
            if (source == null || handler == null)
                return;

            // Matches on target and method, so this handler is removed from every event of the
            // source. A static handler matches by its null target.
            Remove(source, s => s.Matches(handler.Target, handler.Method));
        }

        /// <summary>
        /// Unsubscribes every handler that was added to events of <paramref name="source"/>.
        /// </summary>
        public static void RemoveWeakEventListener<TSource>(TSource source)
        {
            if (source == null)
                return;

            Remove(source, s => true);
        }

        internal static void Remove(object source, IWeakSubscription subscription)
        {
            Remove(source, s => ReferenceEquals(s, subscription));
        }

        private static void Remove(object source, Func<IWeakSubscription, bool> predicate)
        {
            List<IWeakSubscription> removed;
            lock (subscriptionsLock)
            {
                List<IWeakSubscription> list;
                if (!subscriptions.TryGetValue(source, out list))
                    return;

                removed = list.Where(predicate).ToList();
                list.RemoveAll(s => removed.Contains(s));
            }

            // Detach runs after the lock is released, so remove accessors never run under it.
            foreach (var subscription in removed)
                subscription.Detach();
        }

        private static EventInfo FindEvent(Type declaredType, Type runtimeType, string eventName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // An event found only on an interface, such as one implemented explicitly, is taken
            // from that interface. When several interfaces declare the name, the first listed
            // wins.
            return declaredType.GetEvent(eventName, flags)
                ?? runtimeType.GetEvent(eventName, flags)
                ?? declaredType.GetInterfaces().Concat(runtimeType.GetInterfaces())
                               .Select(i => i.GetEvent(eventName, flags))
                               .FirstOrDefault(e => e != null);
        }

        internal interface IWeakSubscription
        {
            bool Matches(object target, MethodInfo method);

            void Detach();
        }

        /// <summary>
        /// Holds the source and the handler's object weakly. The source holds the forwarder
        /// strongly, and the forwarder keeps this subscription alive, not the handler's object.
        /// </summary>
        private sealed class WeakSubscription<TArgs> : IWeakSubscription
        {
            private readonly WeakReference source;
            private readonly EventInfo eventInfo;
            private readonly WeakReference target;
            private readonly MethodInfo method;
            private readonly EventHandler<TArgs> staticHandler;
            private readonly Delegate forwarder;

            public WeakSubscription(object source, EventInfo eventInfo, EventHandler<TArgs> handler)
            {
                this.source = new WeakReference(source);
                this.eventInfo = eventInfo;
                method = handler.Method;
                // A static handler has no object that could be collected, so it is kept as a
                // strong delegate.
                if (handler.Target == null)
                    staticHandler = handler;
                else
                    target = new WeakReference(handler.Target);

                var forward = typeof(WeakSubscription<TArgs>).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
                // Bound to OnEvent. CreateDelegate throws when the event's delegate type does not
                // take (object, TArgs).
                forwarder = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, forward);
            }

            public bool Matches(object handlerTarget, MethodInfo handlerMethod)
            {
                return method.Equals(handlerMethod) && ReferenceEquals(target?.Target, handlerTarget);
            }

            public void Attach()
            {
                // When the source is already collected, there is nothing to attach to.
                var currentSource = source.Target;
                if (currentSource != null)
                    eventInfo.AddEventHandler(currentSource, forwarder);
            }

            public void Detach()
            {
                var currentSource = source.Target;
                if (currentSource != null)
                    eventInfo.RemoveEventHandler(currentSource, forwarder);
            }

            private void OnEvent(object sender, TArgs e)
            {
                if (staticHandler != null)
                {
                    staticHandler(sender, e);
                    return;
                }

                // The handler's object is gone: the subscription removes itself from the
                // still-living source, and the event is not forwarded.
                var currentTarget = target.Target;
                if (currentTarget == null)
                {
                    var currentSource = source.Target;
                    if (currentSource != null)
                        Remove(currentSource, this);
                    return;
                }

                try
                {
                    // The handler is called through reflection, so no delegate holds its object
                    // strongly.
                    method.Invoke(currentTarget, new object[] { sender, e });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    // Rethrows the handler's own exception with its original stack instead of the
                    // reflection wrapper.
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
