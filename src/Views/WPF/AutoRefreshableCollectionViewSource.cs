using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Ixvira.SmartRevit.Views.WPF
{
    /// <summary>
    /// CollectionViewSource whose view filters with a predicate and refreshes itself (filter, sort
    /// and groups) when the collection or a property of one of its items changes.
    /// </summary>
    public class AutoRefreshableCollectionViewSource : CollectionViewSource
    {
        private Predicate<object> filter;

        public AutoRefreshableCollectionViewSource(IEnumerable source)
        {
            // Given through the base class's Filter event, the predicate stays in force when sort
            // or group descriptions are added afterwards.
            base.Filter += (sender, e) => e.Accepted = filter == null || filter(e.Item);
            Source = source;
            INotifyCollectionChanged collection = source as INotifyCollectionChanged;
            if (collection != null)
            {
                collection.CollectionChanged += (sender, e) =>
                {
                    Observe(e.NewItems);
                    Refresh();
                };
            }
            Observe(source);
        }

        /// <summary>
        /// Items for which the predicate returns false are hidden; null shows every item.
        /// </summary>
        public new Predicate<object> Filter
        {
            set
            {
                filter = value;
                Refresh();
            }
        }

        private void Observe(IEnumerable items)
        {
            if (items != null)
            {
                foreach (INotifyPropertyChanged item in items.OfType<INotifyPropertyChanged>())
                {
                    item.PropertyChanged += (sender, e) => Refresh();
                }
            }
        }

        /// <summary>
        /// Runs on the view's thread, whichever thread changed the collection.
        /// </summary>
        private void Refresh()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (View != null)
                    {
                        View.Refresh();
                    }
                }
                catch
                {
                    // The view refuses a refresh during an edit; the next change refreshes it.
                }
            }));
        }
    }
}
