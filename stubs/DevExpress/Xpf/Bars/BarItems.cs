// Stand-in for the DevExpress WPF suite: bar items (buttons, check items, sub-menus, static items) and the links that place them.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(RoutedEvent routedEvent, BarItem item, BarItemLink link) : base(routedEvent, item)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }

        public BarItemLink Link { get; }
    }

    /// <summary>
    /// A command of a bar or menu. It is shown through links (<see cref="Links"/>) that name it by
    /// <see cref="FrameworkContentElement.Name"/>; a <see cref="BarManager"/> joins them.
    /// </summary>
    public class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(BarItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(BarItem), new PropertyMetadata(true));

        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(
            "ItemClick", RoutingStrategy.Bubble, typeof(ItemClickEventHandler), typeof(BarItem));

        public BarItem()
        {
            Links = new ObservableCollection<BarItemLink>();
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ImageSource Glyph { get; set; }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>The element the item works on (a grid view, a pivot grid).</summary>
        public IInputElement CommandTarget { get; set; }

        public KeyGesture KeyGesture { get; set; }

        /// <summary>The links that show this item.</summary>
        public ObservableCollection<BarItemLink> Links { get; }

        public event ItemClickEventHandler ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool?), typeof(BarCheckItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }

    public class BarStaticItem : BarItem
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof(DataTemplate), typeof(BarStaticItem), new PropertyMetadata(null));

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
    }

    /// <summary>An item that opens a sub-menu made of <see cref="ItemLinks"/>.</summary>
    [ContentProperty("ItemLinks")]
    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection();
            ItemLinks.CollectionChanged += (s, e) => (Parent as BarManager)?.ResolveLinks();
        }

        public BarItemLinkCollection ItemLinks { get; }
    }

    public class BarItemCollection : ObservableCollection<BarItem>
    {
    }

    /// <summary>A place in a bar or menu: a link to an item, or a separator.</summary>
    public abstract class BarItemLinkBase : FrameworkContentElement
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(BarItemLinkBase), new PropertyMetadata(true));

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
    }

    /// <summary>Shows the item named <see cref="BarItemName"/>; <see cref="Item"/> is that item once a bar manager has found it.</summary>
    public class BarItemLink : BarItemLinkBase
    {
        private BarItem _Item;

        public string BarItemName { get; set; }

        public BarItem Item
        {
            get { return _Item; }
        }

        internal void SetItem(BarItem item)
        {
            if (_Item == item)
                return;
            _Item?.Links.Remove(this);
            _Item = item;
            if (item != null && !item.Links.Contains(this))
                item.Links.Add(this);
        }
    }

    public class BarButtonItemLink : BarItemLink
    {
    }

    public class BarCheckItemLink : BarItemLink
    {
    }

    public class BarStaticItemLink : BarItemLink
    {
    }

    public class BarSubItemLink : BarItemLink
    {
    }

    public class BarItemLinkSeparator : BarItemLinkBase
    {
    }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
    }

    /// <summary>An action on the links of a bar or menu; ItemLinkIndex is where an added item goes among them.</summary>
    public abstract class BarItemLinkActionBase : FrameworkContentElement
    {
        public static readonly DependencyProperty ItemLinkIndexProperty = DependencyProperty.RegisterAttached(
            "ItemLinkIndex", typeof(int), typeof(BarItemLinkActionBase), new PropertyMetadata(-1));

        public static void SetItemLinkIndex(DependencyObject obj, int value)
        {
            obj.SetValue(ItemLinkIndexProperty, value);
        }
    }
}
