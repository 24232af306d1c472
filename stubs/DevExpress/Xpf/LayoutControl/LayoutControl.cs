// Stand-in for the DevExpress WPF suite: the layout control, its groups and labelled items, on plain WPF panels.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.LayoutControl
{
    public enum LayoutGroupView
    {
        Group,
        GroupBox,
        Tabs,
    }

    /// <summary>A group of layout items and groups, stacked in its orientation.</summary>
    public class LayoutGroup : StackPanel
    {
        public object Header { get; set; }

        public LayoutGroupView View { get; set; }

        /// <summary>The group's child elements; only the visible ones when <paramref name="visibleOnly"/> is set.</summary>
        public IList<FrameworkElement> GetChildren(bool visibleOnly)
        {
            return Children.OfType<FrameworkElement>().Where(x => !visibleOnly || x.Visibility == Visibility.Visible).ToList();
        }
    }

    public class LayoutControl : LayoutGroup
    {
    }

    /// <summary>An element with a <see cref="Label"/>; it shows its <see cref="Content"/>.</summary>
    [ContentProperty("Content")]
    public class LayoutItem : Decorator
    {
        public object Label { get; set; }

        public UIElement Content
        {
            get { return Child; }
            set { Child = value; }
        }
    }
}
