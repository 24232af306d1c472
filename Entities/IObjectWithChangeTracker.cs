namespace MileLio.Entities
{
    /// <summary>
    /// An entity whose change tracking the screens switch on and off.
    /// </summary>
    public interface IObjectWithChangeTracker
    {
        void StartTracking();

        void StopTracking();

        void MarkAsUnchanged();
    }
}
