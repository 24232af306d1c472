/*
 * Holds only a flag that tells whether change tracking is switched on.
 */
namespace MileLio.Entities
{
    public class ObjectChangeTracker
    {
        public bool ChangeTrackingEnabled { get; set; }
    }
}
