// Stand-in for the DevExpress WPF suite: editors that pick from a list (combo box, list box) and their items.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public enum PopupCloseMode
    {
        Normal,
        Cancel,
    }

    public delegate void ProcessNewValueEventHandler(DependencyObject sender, ProcessNewValueEventArgs e);

    /// <summary>Raised when the typed text matches no item; a handler that adds the item sets <see cref="RoutedEventArgs.Handled"/>.</summary>
    public class ProcessNewValueEventArgs : RoutedEventArgs
    {
        public ProcessNewValueEventArgs(RoutedEvent routedEvent, string displayText) : base(routedEvent)
        {
            DisplayText = displayText;
        }

        public string DisplayText { get; }
    }

    /// <summary>How a list editor shows its items; the checked kinds let several items be chosen.</summary>
    public class BaseEditStyleSettings : DependencyObject
    {
    }

    public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
    {
    }

    public class CheckedListBoxEditStyleSettings : BaseEditStyleSettings
    {
    }

    public class ListBoxEditItem : ListBoxItem
    {
    }

    public class ComboBoxEditItem : ListBoxEditItem
    {
    }

    /// <summary>
    /// An editor whose value is chosen from <see cref="ItemsSource"/>: <see cref="SelectedItem"/>, <see cref="SelectedIndex"/>
    /// and <see cref="BaseEdit.EditValue"/> (the item's <see cref="ValueMember"/>) follow one another. With a checked style
    /// the value is the list of the chosen items' values, mirrored by <see cref="SelectedItems"/>.
    /// </summary>
    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(LookUpEditBase), new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            "DisplayMember", typeof(string), typeof(LookUpEditBase), new PropertyMetadata(null, OnMembersChanged));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            "ValueMember", typeof(string), typeof(LookUpEditBase), new PropertyMetadata(null, OnMembersChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(LookUpEditBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            "SelectedIndex", typeof(int), typeof(LookUpEditBase),
            new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexChanged));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(
            "StyleSettings", typeof(BaseEditStyleSettings), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty FilterConditionProperty = DependencyProperty.Register(
            "FilterCondition", typeof(DevExpress.Data.Filtering.FilterCondition?), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedIndexChanged", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(LookUpEditBase));

        public static readonly RoutedEvent ProcessNewValueEvent = EventManager.RegisterRoutedEvent(
            "ProcessNewValue", RoutingStrategy.Direct, typeof(ProcessNewValueEventHandler), typeof(LookUpEditBase));

        private bool _Syncing;

        public LookUpEditBase()
        {
            SelectedItems = new ObservableCollection<object>();
            SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>How typed text is matched against the items; null is the editor's default (starts with).</summary>
        public DevExpress.Data.Filtering.FilterCondition? FilterCondition
        {
            get { return (DevExpress.Data.Filtering.FilterCondition?)GetValue(FilterConditionProperty); }
            set { SetValue(FilterConditionProperty, value); }
        }

        public string DisplayMember
        {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }

        public string ValueMember
        {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// IsTextEditable is only stored in this stub and blocks no typing, unlike the library,
        /// where false keeps the user from typing text.
        /// </summary>
        public bool IsTextEditable { get; set; } = true;

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public BaseEditStyleSettings StyleSettings
        {
            get { return (BaseEditStyleSettings)GetValue(StyleSettingsProperty); }
            set { SetValue(StyleSettingsProperty, value); }
        }

        /// <summary>The chosen items; several only with a checked style.</summary>
        public ObservableCollection<object> SelectedItems { get; }

        public event RoutedEventHandler SelectedIndexChanged
        {
            add { AddHandler(SelectedIndexChangedEvent, value); }
            remove { RemoveHandler(SelectedIndexChangedEvent, value); }
        }

        public event ProcessNewValueEventHandler ProcessNewValue
        {
            add { AddHandler(ProcessNewValueEvent, value); }
            remove { RemoveHandler(ProcessNewValueEvent, value); }
        }

        private bool IsMultiSelect
        {
            get { return StyleSettings is CheckedComboBoxStyleSettings; }
        }

        /// <summary>The text shown for <paramref name="item"/>: its DisplayMember, or the content of an item control.</summary>
        private string GetDisplayText(object item)
        {
            if (string.IsNullOrEmpty(DisplayMember) && item is ContentControl contentItem)
                return Convert.ToString(contentItem.Content);
            return Convert.ToString(ItemMembers.GetValue(item, DisplayMember));
        }

        /// <summary>The items the value is chosen from.</summary>
        protected virtual IList GetItems()
        {
            return ItemsSource == null ? new ArrayList() : ItemMembers.ToList(ItemsSource);
        }

        protected virtual void OnItemsSourceChanged(object oldValue, object itemsSource)
        {
            SyncFromEditValue();
            UpdateDisplay();
        }

        /// <summary>Called with the text typed into the box.</summary>
        protected virtual void OnAutoSearchTextChanged(string text)
        {
        }

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            SyncFromEditValue();
            base.OnEditValueChanged(oldValue, newValue);
        }

        protected override string FormatEditText(object value)
        {
            if (DisplayTextConverter != null)
                return FormatValue(value);
            if (IsMultiSelect)
                return string.Join(", ", SelectedItems.Select(x => GetDisplayText(x)));
            var item = SelectedItem;
            return item != null ? GetDisplayText(item) : base.FormatEditText(value);
        }

        protected override object ParseText(string text)
        {
            OnAutoSearchTextChanged(text);
            if (string.IsNullOrEmpty(text))
                return null;
            // FilterCondition is never read in this stub. Typed text matches an item only when its
            // whole display text is equal, ignoring case, whereas the library matches by the
            // chosen condition.
            foreach (var item in GetItems())
            {
                if (string.Equals(GetDisplayText(item), text, StringComparison.CurrentCultureIgnoreCase))
                    return ItemMembers.GetValue(item, ValueMember);
            }
            var args = new ProcessNewValueEventArgs(ProcessNewValueEvent, text);
            RaiseEvent(args);
            if (args.Handled)
            {
                foreach (var item in GetItems())
                {
                    if (string.Equals(GetDisplayText(item), text, StringComparison.CurrentCultureIgnoreCase))
                        return ItemMembers.GetValue(item, ValueMember);
                }
            }
            return EditValue;
        }

        private void SyncFromEditValue()
        {
            if (_Syncing)
                return;
            _Syncing = true;
            try
            {
                var items = GetItems();
                if (IsMultiSelect)
                {
                    SelectedItems.Clear();
                    if (EditValue is IEnumerable values && !(EditValue is string))
                    {
                        foreach (var value in values)
                        {
                            var match = FindItem(items, value);
                            if (match != null)
                                SelectedItems.Add(match);
                        }
                    }
                    SetSelection(items, SelectedItems.FirstOrDefault());
                }
                else
                {
                    var match = EditValue == null ? null : FindItem(items, EditValue);
                    SetSelection(items, match);
                    SelectedItems.Clear();
                    if (match != null)
                        SelectedItems.Add(match);
                }
            }
            finally
            {
                _Syncing = false;
            }
        }

        private object FindItem(IList items, object value)
        {
            foreach (var item in items)
            {
                if (Equals(ItemMembers.GetValue(item, ValueMember), value))
                    return item;
            }
            return null;
        }

        private void SetSelection(IList items, object item)
        {
            SelectedItem = item;
            SelectedIndex = item == null ? -1 : items.IndexOf(item);
        }

        private void SelectFromItem(object item)
        {
            if (_Syncing)
                return;
            if (IsMultiSelect)
            {
                if (item != null && !SelectedItems.Contains(item))
                    SelectedItems.Add(item);
                return;
            }
            EditValue = item == null ? null : ItemMembers.GetValue(item, ValueMember);
            if (!Equals(SelectedItem, item))
            {
                _Syncing = true;
                try
                {
                    SetSelection(GetItems(), item);
                }
                finally
                {
                    _Syncing = false;
                }
                UpdateDisplay();
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_Syncing || !IsMultiSelect)
                return;
            EditValue = SelectedItems.Select(x => ItemMembers.GetValue(x, ValueMember)).ToList();
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LookUpEditBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue);
        }

        private static void OnMembersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (LookUpEditBase)d;
            edit.SyncFromEditValue();
            edit.UpdateDisplay();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LookUpEditBase)d).SelectFromItem(e.NewValue);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (LookUpEditBase)d;
            if (!edit._Syncing)
            {
                var items = edit.GetItems();
                int index = (int)e.NewValue;
                edit.SelectFromItem(index >= 0 && index < items.Count ? items[index] : null);
            }
            edit.RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, edit));
        }
    }

    public class ComboBoxEditItemCollection : ObservableCollection<object>
    {
        public void AddRange(object[] items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    /// <summary>A drop-down list; its items come from <see cref="LookUpEditBase.ItemsSource"/> or, when that is not set, from <see cref="Items"/>.</summary>
    public class ComboBoxEdit : LookUpEditBase
    {
        public ComboBoxEdit()
        {
            Items = new ComboBoxEditItemCollection();
            Items.CollectionChanged += (s, e) => OnItemsSourceChanged(ItemsSource, ItemsSource);
        }

        /// <summary>
        /// AutoComplete is only stored in this stub and completes no typed text, unlike the
        /// library, where true fills in the rest of the first item that starts with the typed text.
        /// </summary>
        public bool AutoComplete { get; set; }

        public bool ShowCustomItems { get; set; }

        public ComboBoxEditItemCollection Items { get; }

        protected override IList GetItems()
        {
            return ItemsSource == null ? Items : base.GetItems();
        }
    }
}
