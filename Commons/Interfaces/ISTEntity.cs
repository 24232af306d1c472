namespace MileLio.Commons.Interfaces
{
    /// <summary>
    /// An entity that the screens edit, select and save: it has an ID (0 while it is new), and the
    /// screens mark with StartNulleableTracking and StopNulleableTracking while they edit it.
    /// </summary>
    public interface ISTEntity
    {
        long ID { get; }

        void StartNulleableTracking();

        void StopNulleableTracking();
    }
}
