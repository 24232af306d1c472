using System.Collections.ObjectModel;

namespace MileLio.Entities
{
    /// <summary>
    /// The collection behind an entity's navigation to its children.
    /// </summary>
    public class TrackableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Takes the item out of the collection, the removal standing for its deletion.
        /// </summary>
        public void RemoveWithDelete(T item)
        {
            Remove(item);
        }
    }
}
