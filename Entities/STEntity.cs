using System.Runtime.CompilerServices;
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

        /// <summary>
        /// Two objects of one type and one saved ID are one entity; a new one (ID 0) is only itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj != null && obj.GetType() == GetType() && ID != 0 && ((STEntity)obj).ID == ID;
        }

        public override int GetHashCode()
        {
            return ID != 0 ? ID.GetHashCode() : RuntimeHelpers.GetHashCode(this);
        }
    }
}
