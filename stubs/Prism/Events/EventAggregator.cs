// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    /// <summary>
    /// Hands out one event instance per event type. The member is declared on the older
    /// Microsoft.Practices.Prism.Events interface, so this aggregator can be passed where that one is expected.
    /// </summary>
    public interface IEventAggregator : Microsoft.Practices.Prism.Events.IEventAggregator
    {
    }

    /// <summary>
    /// Where a subscriber is called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,

        /// <summary>On the synchronization context captured where the aggregator was made (directly when there is none).</summary>
        UIThread,

        /// <summary>On a thread pool thread.</summary>
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription; disposing it unsubscribes.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> unsubscribe;

        internal SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref unsubscribe, null)?.Invoke(this);
        }
    }

    /// <summary>
    /// Creates each event type once and gives it the synchronization context of the thread the
    /// aggregator was made on.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = synchronizationContext };
                    events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }
}
