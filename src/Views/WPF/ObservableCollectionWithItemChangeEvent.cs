using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// ObservableCollection that also reports property changes of its items. Every item that
    /// implements INotifyPropertyChanged is watched from the moment it is added, inserted or
    /// set, until it is removed, replaced or the collection is cleared.
    /// </summary>
    public class ObservableCollectionWithItemChangeEvent<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Raised when a property of an item changes; the sender is the item itself.
        /// </summary>
        public event PropertyChangedEventHandler ItemPropertyChanged;

        public ObservableCollectionWithItemChangeEvent()
        {
        }

        /// <summary>
        /// Raises a Reset CollectionChanged, so bound views re-read the whole collection, e.g.
        /// after item states were changed in place.
        /// </summary>
        public void RaiseOnCollectionChanged()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            Subscribe(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Unsubscribe(this[index]);
            Subscribe(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                Unsubscribe(item);
            }
            base.ClearItems();
        }

        private void Subscribe(T item)
        {
            INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Unsubscribe(T item)
        {
            INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
            if (notifier != null)
            {
                notifier.PropertyChanged -= Item_PropertyChanged;
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = ItemPropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
