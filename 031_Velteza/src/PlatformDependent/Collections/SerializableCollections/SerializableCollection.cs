using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Velteza.Common.Xml;

namespace Velteza.PlatformDependent.Collections.SerializableCollections
{
    /// <summary>
    /// An observable collection that XML-serializes items of any concrete type, also when
    /// <typeparamref name="T"/> is an interface: each item is written with its type name.
    /// </summary>
    [Serializable]
    public class SerializableCollection<T> : ObservableCollection<T>, IXmlSerializable
    {
        private const string ItemElement = "Item";

        [NonSerialized]
        private object syncObject = new object();

        private bool suppressNotifications;

        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public SerializableCollection()
        {
        }

        /// <summary>
        /// Creates a collection holding <paramref name="items"/>.
        /// </summary>
        public SerializableCollection(IEnumerable<T> items)
            : base(items ?? Enumerable.Empty<T>())
        {
        }

        /// <summary>
        /// Lock object for callers that read or change the collection from several threads.
        /// </summary>
        [XmlIgnore]
        public object SyncObject => syncObject ?? (syncObject = new object());

        /// <summary>
        /// Adds several items and raises one reset notification.
        /// </summary>
        public void AddItems(IEnumerable<T> items)
        {
            if (items == null)
                return;

            ChangeInBulk(() =>
            {
                foreach (var item in items.ToList())
                    Add(item);
            });
        }

        /// <summary>
        /// Removes several items and raises one reset notification.
        /// </summary>
        public void RemoveItems(IEnumerable<T> items)
        {
            if (items == null)
                return;

            ChangeInBulk(() =>
            {
                foreach (var item in items.ToList())
                    Remove(item);
            });
        }

        /// <summary>
        /// Runs <paramref name="action"/> for each item (on a snapshot of the items).
        /// </summary>
        public void ForEach(Action<T> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            foreach (var item in this.ToList())
                action(item);
        }

        /// <inheritdoc />
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suppressNotifications)
                base.OnCollectionChanged(e);
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!suppressNotifications)
                base.OnPropertyChanged(e);
        }

        private void ChangeInBulk(Action change)
        {
            var countBefore = Count;
            suppressNotifications = true;
            try
            {
                change();
            }
            finally
            {
                suppressNotifications = false;
            }

            if (countBefore != Count)
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <inheritdoc />
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader)
        {
            var isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            var items = new List<T>();
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.LocalName == ItemElement)
                    items.Add((T)TypedXml.Read(reader, ItemElement, typeof(T)));
                else
                    reader.Skip();

                reader.MoveToContent();
            }

            reader.ReadEndElement();
            AddItems(items);
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer)
        {
            foreach (var item in this.ToList())
                TypedXml.Write(writer, ItemElement, item);
        }
    }
}
