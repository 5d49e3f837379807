/*
 * Holds a Dispatcher together with an action that takes NotifyCollectionChangedEventArgs; the
 * constructor stores both exactly as given, and both remain settable afterwards.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace Dorroro.Domain.Utils
{
    class CollectionChangedWrapperEventData
    {
        public Dispatcher Dispatcher
        {
            get;
            set;
        }

        public Action<NotifyCollectionChangedEventArgs> Action
        {
            get;
            set;
        }

        public CollectionChangedWrapperEventData(Dispatcher dispatcher, Action<NotifyCollectionChangedEventArgs> action)
        {
            this.Dispatcher = dispatcher;
            this.Action = action;
        }
    }
}
