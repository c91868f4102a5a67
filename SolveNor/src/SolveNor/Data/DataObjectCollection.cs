/*
 * An observable collection that keeps its items attached to the same DataContext as itself. When
 * attached, it marks that context changed on every insert, removal, replacement or clear. Attach
 * and Dettach cascade to each current item, and later structural changes attach new items and
 * detach outgoing ones. Collection and property notifications are also republished on
 * EventService.Current.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SolveNor.Data
{
    public class DataObjectCollection<T>
        : ObservableCollection<T>
        where T : DataObject
    {
        DataContext dataContext;

        public DataObjectCollection()
        {
        }

        protected override void InsertItem(int index, T item)
        {
            // The item takes this collection's current context, which is null when the collection
            // is not attached.
            if (item != null)
            {
                item.Attach(this.dataContext);
            }

            if (this.dataContext != null)
            {
                // The context is flagged before base.InsertItem, so Changed handlers run while the
                // item is not yet in the list.
                this.dataContext.IsChanged = true;
            }

            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var subItem = this[index];
            if (subItem != null)
            {
                subItem.Dettach();
            }

            if (this.dataContext != null)
            {
                this.dataContext.IsChanged = true;
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Items are detached one by one here because base.ClearItems empties the list without
            // going through RemoveItem.
            foreach (var subItem in this)
            {
                if (subItem != null)
                {
                    subItem.Dettach();
                }
            }

            if (dataContext != null)
            {
                dataContext.IsChanged = true;
            }

            base.ClearItems();
        }

        /// <summary>
        /// The replaced item is detached, then the new item is attached.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            var subItem = this[index];
            if (subItem != null)
            {
                subItem.Dettach();
            }

            if (item != null)
            {
                item.Attach(dataContext);
            }

            if (dataContext != null)
            {
                dataContext.IsChanged = true;
            }

            base.SetItem(index, item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            EventService.Current.Raise(this, e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only these property notifications, such as Count, pass the PropertyChangedEventArgs
            // filter in DataExtentions.Subscribe.
            EventService.Current.Raise(this, e);
        }


        /// <summary>
        /// Attach to a context. Context detaches self when it is no needed any more.
        /// </summary>
        public virtual void Attach(DataContext dataContext)
        {
            // Items already in the collection are attached here; later inserts pick up the stored
            // context in InsertItem.
            this.dataContext = dataContext;

            foreach (var subItem in this)
            {
                if (subItem != null)
                {
                    subItem.Attach(dataContext);
                }
            }
        }

        /// <summary>
        /// Called by context
        /// </summary>
        public virtual void Dettach()
        {
            this.dataContext = null;

            foreach (var subItem in this)
            {
                if (subItem != null)
                {
                    subItem.Dettach();
                }
            }
        }
    }
}
