/*
 * Carries an active-item change: the index now active, the item there, and the item it replaced.
 */
namespace MileLio.Commons.UI.Controls
{
    using System;

    public class ActiveItemChangedEventArgs : EventArgs
    {
        public int ActiveIndex { get; private set; }
        public object OldItem { get; private set; }
        public object NewItem { get; private set; }


        private ActiveItemChangedEventArgs()
        {
        }
        
        /// <summary>
        /// Arguments come in the order index, new item, old item.
        /// </summary>
        public ActiveItemChangedEventArgs(int newIndex, object newItem, object oldItem)
        {
            ActiveIndex = newIndex;
            OldItem = oldItem;
            NewItem = newItem;
        }
    }
}
