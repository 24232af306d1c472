namespace MileLio.Commons.Interfaces
{
    /// <summary>
    /// Marks the program's main window, which screens find as the container they must not hide.
    /// </summary>
    public interface IPrincipalUtil
    {
    }
}
