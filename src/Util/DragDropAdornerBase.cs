using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Base of the element shown under the mouse while dragging; State says whether the place
    /// under it accepts the drop, and each change reaches StateChangedHandler.
    /// </summary>
    public class DragDropAdornerBase : UserControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State", typeof(DropState), typeof(DragDropAdornerBase),
            new FrameworkPropertyMetadata(default(DropState), OnStateChanged));

        public DropState State
        {
            get { return (DropState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DragDropAdornerBase)d).StateChangedHandler(d, e);
        }

        public virtual void StateChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
