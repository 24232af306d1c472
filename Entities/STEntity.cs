using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    /// <summary>
    /// Base of the persisted entities: the ID (0 while new) and the tracking hooks that the
    /// screens call.
    /// </summary>
    public abstract class STEntity : ISTEntity, IObjectWithChangeTracker
    {
        public long ID { get; set; }

        public ObjectChangeTracker ChangeTracker { get; } = new ObjectChangeTracker();

        /// <summary>
        /// Nothing reads a record of the changes, so none is kept.
        /// </summary>
        public void StartNulleableTracking()
        {
        }

        public void StopNulleableTracking()
        {
        }

        public void StartTracking()
        {
            ChangeTracker.ChangeTrackingEnabled = true;
        }

        public void StopTracking()
        {
            ChangeTracker.ChangeTrackingEnabled = false;
        }

        /// <summary>
        /// Auto-properties keep no record of their changes, so there is nothing to clear.
        /// </summary>
        public void MarkAsUnchanged()
        {
        }
    }
}
