namespace MileLio.Commons.Types
{
    /// <summary>
    /// Marks an object whose property changes others can follow (the edit forms implement it).
    /// </summary>
    public interface IObservable
    {
    }
}
