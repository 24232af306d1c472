namespace MileLio.Commons.Interfaces
{
    /// <summary>
    /// A report the user can choose to print with: a stored layout or a report class.
    /// </summary>
    public interface IReporteLayout
    {
        string Nombre { get; }
    }
}
