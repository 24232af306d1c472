using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Opens a search and returns the entity chosen, or null.
    /// </summary>
    public delegate object SearchButtonClickHandler(WaitCursorHelper wait);
}
