using System;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Tells whether the filter area of an EntitySelection was expanded or collapsed.
    /// </summary>
    public class FilterExpandedEventArgs : EventArgs
    {
        public FilterExpandedEventArgs(ExpanderAction action)
        {
            Action = action;
        }

        public ExpanderAction Action { get; private set; }
    }
}
