// Stand-in for the DevExpress WPF suite: the bar manager, its bars and the controls that hold bars.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Bars
{
    public enum BarContainerType
    {
        None,
        Top,
        Left,
        Right,
        Bottom,
    }

    /// <summary>Names the <see cref="BarContainerControl"/> a bar is docked in.</summary>
    public class BarDockInfo : DependencyObject
    {
        public string ContainerName { get; set; }
    }

    /// <summary>A tool bar: a row of links to the manager's items.</summary>
    [ContentProperty("ItemLinks")]
    public class Bar : FrameworkContentElement
    {
        public Bar()
        {
            ItemLinks = new BarItemLinkCollection();
            ItemLinks.CollectionChanged += (s, e) => (Parent as BarManager)?.ResolveLinks();
        }

        public string Caption { get; set; }

        public bool UseWholeRow { get; set; }

        public BarDockInfo DockInfo { get; set; }

        public BarItemLinkCollection ItemLinks { get; }
    }

    public class BarCollection : ObservableCollection<Bar>
    {
    }

    /// <summary>
    /// Holds the bar items and bars of the content it wraps, and joins each link to the item it names.
    /// <see cref="DXContextMenuProperty"/> gives an element a context menu made of bar items.
    /// </summary>
    public class BarManager : ContentControl
    {
        public static readonly DependencyProperty DXContextMenuProperty = DependencyProperty.RegisterAttached(
            "DXContextMenu", typeof(PopupMenu), typeof(BarManager), new PropertyMetadata(null));

        public BarManager()
        {
            Items = new BarItemCollection();
            Bars = new BarCollection();
            Items.CollectionChanged += Children_CollectionChanged;
            Bars.CollectionChanged += Children_CollectionChanged;
        }

        public BarItemCollection Items { get; }

        public BarCollection Bars { get; }

        public static void SetDXContextMenu(DependencyObject element, PopupMenu value)
        {
            element.SetValue(DXContextMenuProperty, value);
        }

        /// <summary>Points every link of the bars and sub-menus at the item whose name it carries.</summary>
        internal void ResolveLinks()
        {
            var links = Bars.SelectMany(x => x.ItemLinks)
                .Concat(Items.OfType<BarSubItem>().SelectMany(x => x.ItemLinks))
                .OfType<BarItemLink>();
            foreach (var link in links)
                link.SetItem(Items.FirstOrDefault(x => !string.IsNullOrEmpty(x.Name) && x.Name == link.BarItemName));
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ChildCollections.Update(e, AddLogicalChild, RemoveLogicalChild);
            ResolveLinks();
        }
    }

    /// <summary>The place where the bars whose dock info names it are shown; it may also hold a tool bar as its content.</summary>
    public class BarContainerControl : ContentControl
    {
        public BarContainerType ContainerType { get; set; }
    }

    /// <summary>A stand-alone tool bar whose items are placed directly inside it.</summary>
    [ContentProperty("Items")]
    public class ToolBarControl : Control
    {
        public ToolBarControl()
        {
            Items = new BarItemCollection();
            Items.CollectionChanged += (s, e) => ChildCollections.Update(e, AddLogicalChild, RemoveLogicalChild);
        }

        public string Caption { get; set; }

        public bool AllowQuickCustomization { get; set; } = true;

        public bool ShowDragWidget { get; set; } = true;

        public BarItemCollection Items { get; }
    }

    /// <summary>A context menu made of bar items placed directly inside it.</summary>
    [ContentProperty("Items")]
    public class PopupMenu : FrameworkContentElement
    {
        public PopupMenu()
        {
            Items = new BarItemCollection();
        }

        public BarItemCollection Items { get; }
    }
}
