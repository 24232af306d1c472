using System;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// The entity an EntitySelectionEdit holds after a change; null when it was cleared.
    /// </summary>
    public class EntityChangeEventArgs : EventArgs
    {
        public EntityChangeEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }
}
