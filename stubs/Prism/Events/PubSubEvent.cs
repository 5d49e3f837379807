// Small stand-in replacement of the Prism library, written for this project.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event that carries a payload of type <typeparamref name="TPayload"/>.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Subscribes <paramref name="action"/>; with a <paramref name="filter"/> it is only called for
        /// payloads the filter accepts.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
                                                   bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(action => ((Action<TPayload>)action)(payload), filter => ((Predicate<TPayload>)filter)(payload));
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            return InternalContains(subscriber);
        }
    }

    /// <summary>
    /// An event without payload.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread,
                                                   bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual void Publish()
        {
            InternalPublish(action => ((Action)action)(), null);
        }

        public virtual void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual bool Contains(Action subscriber)
        {
            return InternalContains(subscriber);
        }
    }
}
