namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// A window that hosts a single screen, so closing the screen closes the window.
    /// </summary>
    public interface ICasoUsoWindow
    {
        void CloseCasoUsoOnError();
    }
}
