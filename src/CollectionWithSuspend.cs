/*
 * Extends ObservableCollection so that change notifications can be held back. While suspended,
 * OnCollectionChanged only records that a change happened, and Resume then raises one Reset event
 * in place of the individual ones. AddRange and RemoveRange wrap their loops in this, so many Add
 * or Remove calls produce at most one notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace SolbeTro
{
    public class CollectionWithSuspend<T> : ObservableCollection<T>
    {
        bool suspended;
        bool collectionChanged;
        public bool IsSuspended => suspended;

        public CollectionWithSuspend()
        {
        }

        public CollectionWithSuspend(IEnumerable<T> collection) : base(collection)
        {
        }

        public CollectionWithSuspend(List<T> list) : base(list)
        {
        }

        public virtual bool Suspend()
        {
            if (IsSuspended)
                return false;

            suspended = true;

            return true;
        }

        /// <summary>
        /// Returns true only when it raised the Reset, which carries no item details, so listeners
        /// must reread the whole collection.
        /// </summary>
        public virtual bool Resume()
        {
            if (suspended)
            {
                suspended = false;

                if (collectionChanged)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    collectionChanged = false;

                    return true;
                }
            }

            return false;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only CollectionChanged is held back; the base class still raises PropertyChanged for
            // Count and the indexer on each change.
            if (suspended)
            {
                collectionChanged = true;
                return;
            }


            base.OnCollectionChanged(e);
        }

        public void AddRange(IEnumerable<T> range)
        {
            // If the caller had already suspended, Suspend returns false and the batch joins that
            // outer suspension, leaving Resume to the caller. An empty range raises nothing.
            bool wasAlreadySuspended = !Suspend();

            try
            {
                foreach (
                    T item in range)
                    Add(item);
            }
            finally
            {
                if (!wasAlreadySuspended)
                    Resume();
            }
        }

        public void RemoveRange(IEnumerable<T> range)
        {
            bool wasAlreadySuspended = !Suspend();

            try
            {
                foreach (
                    T item in range)
                    Remove(item);
            }
            finally
            {
                if (!wasAlreadySuspended)
                    Resume();
            }
        }
    }
}
