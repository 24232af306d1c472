namespace MileLio.Commons.Interfaces
{
    /// <summary>
    /// An entity that the screens edit, select and save: it has an ID (0 while it is new) and
    /// records the changes made to it between StartNulleableTracking and StopNulleableTracking.
    /// </summary>
    public interface ISTEntity
    {
        long ID { get; }

        void StartNulleableTracking();

        void StopNulleableTracking();
    }
}
