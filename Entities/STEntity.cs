using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    /// <summary>
    /// Base of the persisted entities: the ID (0 while new) and the tracking hooks that the
    /// screens call.
    /// </summary>
    public abstract class STEntity : ISTEntity, IObjectWithChangeTracker
    {
        private bool nulleableTracking;

        public long ID { get; set; }

        public ObjectChangeTracker ChangeTracker { get; } = new ObjectChangeTracker();

        public void StartNulleableTracking()
        {
            nulleableTracking = true;
        }

        public void StopNulleableTracking()
        {
            nulleableTracking = false;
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
