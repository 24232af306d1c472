using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// Returns the entity whose code the user typed, or null when there is none.
    /// </summary>
    public delegate object SearchEntityByCodeHandler(string code, WaitCursorHelper wait);
}
