// Stand-in for the DevExpress WPF suite: shared by the stand-in controls that own child collections.
using System;
using System.Collections.Specialized;

namespace DevExpress.Xpf.Core
{
    internal static class ChildCollections
    {
        /// <summary>Makes the items added to an owner's collection its logical children, and the removed ones no longer.</summary>
        public static void Update(NotifyCollectionChangedEventArgs e, Action<object> add, Action<object> remove)
        {
            if (e.OldItems != null)
            {
                foreach (var child in e.OldItems)
                    remove(child);
            }
            if (e.NewItems != null)
            {
                foreach (var child in e.NewItems)
                    add(child);
            }
        }
    }
}
