using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// A collection able to store Database Elements.
    /// This is actually a KeyedCollection which determines items keys the same way as Element.GetGuid ().
    /// </summary>
    /// <seealso cref="System.Collections.ObjectModel.KeyedCollection"/>
    public class GuidKeyedCollection<T> : KeyedCollection<Guid, T>, IDisposable where T : IItemWithGuid
    {
        /// <summary>
        /// Every inserted item is wired so that deleting it from the dictionary also drops it from
        /// this collection; InsertItem is the single entry point for Add and Insert, so no path
        /// skips the hookup.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            AddEventHandlers(item as DataDictionaryItem);
        }

        /// <summary>
        /// Backing delegate for ItemRemoved, written only through the lock-free accessors below.
        /// </summary>
        private EventHandler<DataDictionaryEventArgs> ItemRemovedEvent;

        public event EventHandler<DataDictionaryEventArgs> ItemRemoved
        {
            // Compare-and-swap loop: if another thread changed the delegate between read and
            // write, CompareExchange returns that newer value and the combine is retried on it, so
            // no subscriber is lost.
            add {
                EventHandler<DataDictionaryEventArgs> handler = ItemRemovedEvent;
                EventHandler<DataDictionaryEventArgs> oldHandler;
                do {
                    oldHandler = handler;
                    EventHandler<DataDictionaryEventArgs> newHandler =
                        (EventHandler<DataDictionaryEventArgs>)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked
                        .CompareExchange<EventHandler<DataDictionaryEventArgs>>(
                            ref ItemRemovedEvent, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the list unchanged.
            remove {
                EventHandler<DataDictionaryEventArgs> handler = ItemRemovedEvent;
                EventHandler<DataDictionaryEventArgs> oldHandler;
                do {
                    oldHandler = handler;
                    EventHandler<DataDictionaryEventArgs> newHandler =
                        (EventHandler<DataDictionaryEventArgs>)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked
                        .CompareExchange<EventHandler<DataDictionaryEventArgs>>(
                            ref ItemRemovedEvent, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        /// <summary>
        /// The handler is detached before the base removal while this[index] still resolves to the
        /// item being removed.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            RemoveEventHandlers(this[index] as DataDictionaryItem);
            base.RemoveItem(index);
        }

        internal void RemoveEventHandlers(DataDictionaryItem item)
        {
            if (item != null)
                item.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(RemoveItemFromList);
        }

        internal void AddEventHandlers(DataDictionaryItem item)
        {
            if (item != null)
                item.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(RemoveItemFromList);
        }

        /// <summary>
        /// Detach first so a second ItemRemoved from the same item cannot re-enter here, then
        /// notify listeners while the item is still in the collection, and only then remove it.
        /// </summary>
        private void RemoveItemFromList(object sender, DataDictionaryEventArgs args)
        {
            DataDictionaryItem item = sender as DataDictionaryItem;
            RemoveEventHandlers(item);

            if (ItemRemovedEvent != null)
                ItemRemovedEvent(sender, args);

            // Contains guards against an item already removed some other way, since Remove by key
            // would otherwise be attempted on an absent item.
            if (this.Contains((T)sender))
                Remove((T)sender);
        }

        /// <summary>
        /// The key is the item's own Guid, so two items with the same Guid cannot coexist; adding a
        /// duplicate throws ArgumentException.
        /// </summary>
        protected override Guid GetKeyForItem(T item)
        {
            IItemWithGuid iitem = item;
            return iitem.GetGuid();
        }

        /// <summary>
        /// Find an item by id.
        /// </summary>
        /// <param name="id">Guid corresponding to the item</param>
        /// <returns>The item</returns>
        public T Find(Guid id)
        {
            // Missing ids yield default(T), which is null for reference item types, instead of an
            // exception.
            try {
                return this[id];
            }
            catch (KeyNotFoundException) {
                return default(T);
            }
        }

        /// <summary>
        /// Move an item to a new index.
        /// </summary>
        /// <param name="index">The new index the item has to be moved to.</param>
        /// <param name="item">The item to be moved.</param>
        public void MoveTo(int index, T item)
        {
            // Removing an item that sits before the target shifts later positions down by one.
            // Example: moving index 1 to index 4 removes it, then inserts at 3, landing it just
            // before the item that was at 4.
            int position = IndexOf(item);

            if (position < index)
                index--;

            Remove(item);
            Insert(index, item);
        }

        /// <summary>
        /// Overloaded member function, provided for convenience. It differs from the above only in what argument(s) it accepts.
        /// </summary>
        /// <param name="index">The new index the item has to be moved to.</param>
        /// <param name="id">Guid corresponding to the item</param>
        public void MoveTo(int index, Guid id)
        {
            // This overload does not adjust the index, so the position is taken as it stands after
            // removal; an unknown id throws KeyNotFoundException.
            T item = this[id];
            Remove(item);
            Insert(index, item);
        }

        /// <summary>
        /// Sorts the elements in the entire KeyedCollection using the specified IComparer implementation.
        /// </summary>
        /// <param name="comparer">The IComparer implementation to use when comparing elements, or null to use the IComparable implementation of each element.</param>
        public void Sort(IComparer<T> comparer)
        {
            // The base collection cannot be sorted in place, so items are copied, sorted and
            // re-added; Clear bypasses RemoveItem, so event handlers are detached explicitly
            // before it, and Add reattaches them through InsertItem.
            List<T> list = new List<T>(this.Items);
            list.Sort(comparer);
            foreach (T item in list)
                RemoveEventHandlers(item as DataDictionaryItem);
            this.Clear();

            foreach (T item in list) {
                this.Add(item);
            }
        }

        public void Sort(Comparison<T> comparison)
        {
            List<T> list = new List<T>(this.Items);
            list.Sort(comparison);
            foreach (T item in list)
                RemoveEventHandlers(item as DataDictionaryItem);
            this.Clear();

            foreach (T item in list) {
                this.Add(item);
            }
        }

        /// <summary>
        /// Subtraction operator. Builds and returns a GuidKeyedCollection containing all the items of the first collection that are not items of the second one.
        /// </summary>
        /// <param name="list1">First element</param>
        /// <param name="list2">Second element</param>
        /// <returns>A new collection containing all the items of <paramref name="list1"/> that are not items of <paramref name="list2"/></returns>
        public static GuidKeyedCollection<T> operator -(GuidKeyedCollection<T> list1, GuidKeyedCollection<T> list2)
        {
            // With no second operand the first collection itself is returned, not a copy.
            if (list2 == null)
                return list1;

            GuidKeyedCollection<T> list = null;

            // A null first operand gives a null result.
            if (list1 != null) {
                list = new GuidKeyedCollection<T>();

                foreach (T item in list1) {
                    if (!list2.Contains(item))
                        list.Add(item);
                }
            }

            return list;
        }

        #region IDisposable implementation
        /// <summary>
        /// Only detaches item handlers; items stay in the collection.
        /// </summary>
        public void Dispose()
        {
            foreach (T item in this)
                RemoveEventHandlers(item as DataDictionaryItem);
        }
        #endregion
    }
}
