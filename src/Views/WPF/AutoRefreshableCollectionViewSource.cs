using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// CollectionViewSource over the given collection whose view filters with a predicate and
    /// refreshes itself (filter, sort and groups) when the collection changes or a property of
    /// one of its items changes. Refreshes are queued on the dispatcher and merged, so changes
    /// raised from other threads or in quick succession cause one refresh.
    /// The collection and its items are watched through WPF's weak event managers, so a
    /// discarded view source does not stay alive through them.
    /// </summary>
    public class AutoRefreshableCollectionViewSource : CollectionViewSource
    {
        private Predicate<object> filter;
        private readonly List<INotifyPropertyChanged> observedItems = new List<INotifyPropertyChanged>();
        private bool refreshQueued;

        public AutoRefreshableCollectionViewSource(IEnumerable source)
        {
            Source = source;
        }

        /// <summary>
        /// Items for which the predicate returns false are hidden; null shows every item.
        /// The predicate is handed to the view through CollectionViewSource's own Filter event,
        /// so it stays in force when sort or group descriptions are added afterwards (the base
        /// class re-applies its settings to the view then and would drop a filter set on the
        /// view directly).
        /// </summary>
        public new Predicate<object> Filter
        {
            set
            {
                if (filter == null && value != null)
                {
                    base.Filter += ApplyFilter;
                }
                else if (filter != null && value == null)
                {
                    base.Filter -= ApplyFilter;
                }
                bool replaced = filter != null && value != null;
                filter = value;
                if (replaced)
                {
                    RefreshView();
                }
            }
        }

        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            base.OnSourceChanged(oldSource, newSource);

            INotifyCollectionChanged oldCollection = oldSource as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, Source_CollectionChanged);
            }
            UnobserveAllItems();

            INotifyCollectionChanged newCollection = newSource as INotifyCollectionChanged;
            if (newCollection != null)
            {
                CollectionChangedEventManager.AddHandler(newCollection, Source_CollectionChanged);
            }
            ObserveItems(newSource as IEnumerable);
        }

        private void ApplyFilter(object sender, FilterEventArgs e)
        {
            Predicate<object> predicate = filter;
            e.Accepted = predicate == null || predicate(e.Item);
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ObserveItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    UnobserveItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    UnobserveItems(e.OldItems);
                    ObserveItems(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                default:
                    // Reset: the old items are not reported, so start over from the collection.
                    UnobserveAllItems();
                    ObserveItems(sender as IEnumerable);
                    break;
            }
            QueueRefresh();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            QueueRefresh();
        }

        private void ObserveItems(IEnumerable items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                {
                    // An empty property name listens to every property.
                    PropertyChangedEventManager.AddHandler(notifier, Item_PropertyChanged, String.Empty);
                    observedItems.Add(notifier);
                }
            }
        }

        private void UnobserveItems(IEnumerable items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                INotifyPropertyChanged notifier = item as INotifyPropertyChanged;
                if (notifier != null && observedItems.Remove(notifier))
                {
                    PropertyChangedEventManager.RemoveHandler(notifier, Item_PropertyChanged, String.Empty);
                }
            }
        }

        private void UnobserveAllItems()
        {
            foreach (INotifyPropertyChanged notifier in observedItems)
            {
                PropertyChangedEventManager.RemoveHandler(notifier, Item_PropertyChanged, String.Empty);
            }
            observedItems.Clear();
        }

        private void QueueRefresh()
        {
            if (refreshQueued)
            {
                return;
            }
            refreshQueued = true;
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(RefreshView));
            }
            catch
            {
                refreshQueued = false;
            }
        }

        private void RefreshView()
        {
            refreshQueued = false;
            try
            {
                if (View != null)
                {
                    View.Refresh();
                }
            }
            catch
            {
                // The view refuses a refresh during an add or edit transaction; the next change
                // refreshes it.
            }
        }
    }
}
