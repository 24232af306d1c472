// Stand-in for the DevExpress suite (DevExpress.Xpf.Core.Serialization): written from the callers in src/.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
    public delegate void AllowPropertyEventHandler(object sender, AllowPropertyEventArgs e);

    /// <summary>Raised for each property a layout save or restore is about to write or read.</summary>
    public class AllowPropertyEventArgs : RoutedEventArgs
    {
        public AllowPropertyEventArgs(DependencyProperty dependencyProperty)
        {
            DependencyProperty = dependencyProperty;
        }

        public DependencyProperty DependencyProperty { get; }

        public bool Allow { get; set; } = true;

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((AllowPropertyEventHandler)genericHandler)(genericTarget, this);
        }
    }

    public static class DXSerializer
    {
        public static readonly DependencyProperty SerializationIDProperty =
            DependencyProperty.RegisterAttached("SerializationID", typeof(string), typeof(DXSerializer));

        public static readonly RoutedEvent AllowPropertyEvent =
            EventManager.RegisterRoutedEvent("AllowProperty", RoutingStrategy.Direct, typeof(AllowPropertyEventHandler), typeof(DXSerializer));

        public static string GetSerializationID(DependencyObject obj)
        {
            return (string)obj.GetValue(SerializationIDProperty);
        }

        public static void SetSerializationID(DependencyObject obj, string value)
        {
            obj.SetValue(SerializationIDProperty, value);
        }

        /// <summary>Raises AllowPropertyEvent on <paramref name="owner"/> for the property; false when a handler leaves it out.</summary>
        internal static bool AllowProperty(UIElement owner, DependencyProperty property)
        {
            var args = new AllowPropertyEventArgs(property) { RoutedEvent = AllowPropertyEvent, Source = owner };
            owner.RaiseEvent(args);
            return args.Allow;
        }
    }
}
