/*
 * Extends BindingList with in-place sorting by one property through PropertyComparer, and also
 * raises INotifyCollectionChanged for bindings that listen to that interface. Additions become Add
 * events carrying the new item, and deletions become Reset events. Other list changes, including
 * the Reset raised after a sort, produce no CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Dorroro.Utilities
{
	public class SortableBindingList<T> : BindingList<T>, INotifyCollectionChanged
	{
		public SortableBindingList()
		{
			// Only this constructor forwards ListChanged, so a list built from an existing IList
			// never raises CollectionChanged.
			this.ListChanged += new ListChangedEventHandler(this.SortableBindingList_ListChanged);
		}

		private void SortableBindingList_ListChanged(object sender, ListChangedEventArgs e)
		{
			NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs = null;
			ListChangedType listChangedType = e.ListChangedType;
			if (listChangedType != ListChangedType.ItemAdded)
			{
				if (listChangedType == ListChangedType.ItemDeleted)
				{
					// ItemDeleted carries no removed item, so a Reset is raised.
					notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
					this.OnCollectionChanged(notifyCollectionChangedEventArgs);
				}
			}
			else
			{
				notifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.Items[e.NewIndex]);
				this.OnCollectionChanged(notifyCollectionChangedEventArgs);
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (this.CollectionChanged != null)
			{
				this.CollectionChanged(this, e);
			}
		}

		public SortableBindingList(IList<T> list) : base(list)
		{
		}

		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}

		protected override bool IsSortedCore
		{
			get
			{
				return this.isSorted;
			}
		}

		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				return this.sortDirection;
			}
		}

		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				return this.sortProperty;
			}
		}

		protected override void RemoveSortCore()
		{
			this.isSorted = false;
			// Clearing the sort state does not restore the earlier item order.
			this.sortProperty = null;
		}

		protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
		{
			this.sortProperty = property;
			this.sortDirection = direction;
			// Items is a List<T> for the parameterless constructor; for a wrapped list of another
			// type, nothing is sorted and IsSortedCore stays false.
			List<T> list = this.Items as List<T>;
			if (list != null)
			{
				PropertyComparer<T> comparer = new PropertyComparer<T>(property.Name, direction);
				list.Sort(comparer);
				this.isSorted = true;
			}
			else
			{
				this.isSorted = false;
			}
			// The Reset notice is raised even when no sort happened, so bound views reread every
			// item.
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private ListSortDirection sortDirection;

		private PropertyDescriptor sortProperty;

		private bool isSorted;
	}
}
