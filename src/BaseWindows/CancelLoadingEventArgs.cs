using System.ComponentModel;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Lets a screen refuse to open before it is shown: it sets Cancel and says why in
    /// CancelMotive, which the caller shows instead of the screen.
    /// </summary>
    public class CancelLoadingEventArgs : CancelEventArgs
    {
        public string CancelMotive { get; set; }
    }
}
