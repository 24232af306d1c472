// Stand-in for the DevExpress WPF suite: the bar manager, its bars and the controls that hold bars.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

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
        public static readonly DependencyProperty ContainerNameProperty = DependencyProperty.Register(
            "ContainerName", typeof(string), typeof(BarDockInfo), new PropertyMetadata(null));

        public string ContainerName
        {
            get { return (string)GetValue(ContainerNameProperty); }
            set { SetValue(ContainerNameProperty, value); }
        }
    }

    /// <summary>A tool bar: a row of links to the manager's items.</summary>
    [ContentProperty("ItemLinks")]
    public class Bar : FrameworkContentElement
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(Bar), new PropertyMetadata(null));

        public static readonly DependencyProperty UseWholeRowProperty = DependencyProperty.Register(
            "UseWholeRow", typeof(bool), typeof(Bar), new PropertyMetadata(false));

        public static readonly DependencyProperty DockInfoProperty = DependencyProperty.Register(
            "DockInfo", typeof(BarDockInfo), typeof(Bar), new PropertyMetadata(null));

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection();
            ItemLinks.CollectionChanged += (s, e) => (Parent as BarManager)?.ResolveLinks();
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool UseWholeRow
        {
            get { return (bool)GetValue(UseWholeRowProperty); }
            set { SetValue(UseWholeRowProperty, value); }
        }

        public BarDockInfo DockInfo
        {
            get { return (BarDockInfo)GetValue(DockInfoProperty); }
            set { SetValue(DockInfoProperty, value); }
        }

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

        public static PopupMenu GetDXContextMenu(DependencyObject element)
        {
            return (PopupMenu)element.GetValue(DXContextMenuProperty);
        }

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
            if (e.OldItems != null)
            {
                foreach (var child in e.OldItems)
                    RemoveLogicalChild(child);
            }
            if (e.NewItems != null)
            {
                foreach (var child in e.NewItems)
                    AddLogicalChild(child);
            }
            ResolveLinks();
        }
    }

    /// <summary>The place where the bars whose dock info names it are shown; it may also hold a tool bar as its content.</summary>
    public class BarContainerControl : ContentControl
    {
        public static readonly DependencyProperty ContainerTypeProperty = DependencyProperty.Register(
            "ContainerType", typeof(BarContainerType), typeof(BarContainerControl), new PropertyMetadata(BarContainerType.None));

        public BarContainerType ContainerType
        {
            get { return (BarContainerType)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }
    }

    /// <summary>A stand-alone tool bar whose items are placed directly inside it.</summary>
    [ContentProperty("Items")]
    public class ToolBarControl : Control
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(ToolBarControl), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowQuickCustomizationProperty = DependencyProperty.Register(
            "AllowQuickCustomization", typeof(bool), typeof(ToolBarControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowDragWidgetProperty = DependencyProperty.Register(
            "ShowDragWidget", typeof(bool), typeof(ToolBarControl), new PropertyMetadata(true));

        public ToolBarControl()
        {
            Items = new BarItemCollection();
            Items.CollectionChanged += Items_CollectionChanged;
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool AllowQuickCustomization
        {
            get { return (bool)GetValue(AllowQuickCustomizationProperty); }
            set { SetValue(AllowQuickCustomizationProperty, value); }
        }

        public bool ShowDragWidget
        {
            get { return (bool)GetValue(ShowDragWidgetProperty); }
            set { SetValue(ShowDragWidgetProperty, value); }
        }

        public BarItemCollection Items { get; }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var child in e.OldItems)
                    RemoveLogicalChild(child);
            }
            if (e.NewItems != null)
            {
                foreach (var child in e.NewItems)
                    AddLogicalChild(child);
            }
        }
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
