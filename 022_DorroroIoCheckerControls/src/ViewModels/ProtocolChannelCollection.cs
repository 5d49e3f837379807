using ModulesInterop;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Dorroro.IoCheckerControls.ViewModels
{
    //
    // Summary:
    //     Infrastructure.
    //     ProtocolTabel has a list of IChannelViewModel, which represents a observable
    //     collection of all modules.
    public class ProtocolChannelCollection : ObservableCollection<IChannelViewModel>
    {
        //
        // Summary:
        //     Initializes a new instance of the Dorroro.IoCheckerControls.ViewModels.ProtocolChannelCollection
        //     class.
        public ProtocolChannelCollection()
        {
            AllCollections = new List<ObservableCollection<IChannelViewModel>>();
        }

        //
        // Summary:
        //     Gets all collections for modules.
        public IList<ObservableCollection<IChannelViewModel>> AllCollections { get; private set; }

        //
        // Summary:
        //     Adds a module IChannelViewModel to the protocol collection.
        //
        // Parameters:
        //   newCollection:
        //     The collection which is added to the protocol collection.
        public void AddCollection(ObservableCollection<IChannelViewModel> newCollection)
        {
            // Adding the same collection twice is ignored, which prevents duplicate items and a
            // second handler.
            if (AllCollections.Contains(newCollection))
            {
                return;
            }
            AllCollections.Add(newCollection);
            foreach (IChannelViewModel item in newCollection)
            {
                Add(item);
            }
            // Removing the handler first makes sure the same collection is never subscribed twice.
            // The weak manager does not keep the source collections alive.
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(newCollection, "CollectionChanged", InternalCollectionChanged);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(newCollection, "CollectionChanged", InternalCollectionChanged);
        }

        //
        // Summary:
        //     Removes a module IChannelViewModel to the protocol collection.
        //
        // Parameters:
        //   oldCollection:
        //     The collection which is removed to the protocol collection.
        public void RemoveCollection(ObservableCollection<IChannelViewModel> oldCollection)
        {
            if (!AllCollections.Contains(oldCollection))
            {
                return;
            }
            // Each item is removed once per occurrence. If the same channel instance is also in
            // another registered collection, it is still removed here.
            AllCollections.Remove(oldCollection);
            foreach (IChannelViewModel item in oldCollection)
            {
                Remove(item);
            }
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(oldCollection, "CollectionChanged", InternalCollectionChanged);
        }

        //
        // Summary:
        //     Event method for collection changed.
        //
        // Parameters:
        //   sender:
        //     The Sender.
        //
        //   e:
        //     Eventargs.
        private void InternalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (IChannelViewModel item in e.NewItems)
                {
                    Add(item);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (IChannelViewModel item2 in e.OldItems)
                {
                    Remove(item2);
                }
            }
            // Replace and Move actions are ignored. Only Add, Remove and Reset are mirrored.
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                return;
            }
            // A reset gives no OldItems, so the items are checked against all source collections.
            // A snapshot is used because the list is changed while it is walked.
            foreach (IChannelViewModel item3 in Items.ToList())
            {
                if (!AllCollections.Any((ObservableCollection<IChannelViewModel> p) => p.Contains(item3)))
                {
                    Remove(item3);
                }
            }
        }
    }
}
