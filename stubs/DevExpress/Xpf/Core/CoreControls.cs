// Stand-in for the DevExpress WPF suite: core controls (tab control, radio list) on plain WPF controls.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    /// <summary>
    /// These args carry no old or new index or item. DevExpress's
    /// TabControlSelectionChangedEventArgs reports both the previous and the new selection, so a
    /// handler here can only read the control's current SelectedIndex or SelectedItem.
    /// </summary>
    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    /// <summary>Tabs (<see cref="DXTabItem"/>) of which one is selected; the first one is selected when the tabs are added.</summary>
    public class DXTabControl : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(int), typeof(DXTabControl),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexChanged));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Direct, typeof(TabControlSelectionChangedEventHandler), typeof(DXTabControl));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null; }
        }

        public event TabControlSelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex >= Items.Count)
                SelectedIndex = Items.Count - 1;
            else if (SelectedIndex < 0 && Items.Count > 0)
                SelectedIndex = 0;
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabControl = (DXTabControl)d;
            for (int i = 0; i < tabControl.Items.Count; i++)
            {
                if (tabControl.Items[i] is DXTabItem tab)
                    tab.IsSelected = i == tabControl.SelectedIndex;
            }
            tabControl.RaiseEvent(new TabControlSelectionChangedEventArgs(SelectionChangedEvent, tabControl));
        }
    }

    /// <summary>A tab; selecting it makes it the selected tab of its <see cref="DXTabControl"/>.</summary>
    public class DXTabItem : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(DXTabItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && ItemsControl.ItemsControlFromItemContainer(d) is DXTabControl tabControl)
                tabControl.SelectedIndex = tabControl.Items.IndexOf(d);
        }
    }

    /// <summary>A list whose items are chosen one at a time, like a group of radio buttons.</summary>
    public class RadioButtonList : ListBox
    {
        public RadioButtonList()
        {
            SelectionMode = SelectionMode.Single;
        }
    }

    public static class ThemeManager
    {
        /// <summary>
        /// In this stub the theme name is only stored and inherited down the tree, and no styles
        /// change. DevExpress's ThemeManager applies the named theme to the element and its
        /// children.
        /// </summary>
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached(
            "ThemeName", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetThemeName(DependencyObject obj, string value)
        {
            obj.SetValue(ThemeNameProperty, value);
        }
    }
}
