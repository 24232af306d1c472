// Stand-in for the DevExpress WPF suite: the data grid, which keeps rows, columns, focus, selection and layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Editors;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The data grid, rebuilt in memory. It copies the source to a list, keeps only rows that
    /// CustomRowFilter passes, and sorts by SortInfo and then the columns' SortIndex. It keeps
    /// focus and selection in step with the view. Unlike DevExpress, it makes no group rows and
    /// computes no totals.
    /// </summary>
    public enum MultiSelectMode
    {
        None,
        Row,
    }

    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew,
    }

    /// <summary>
    /// Base of the data controls: the source, the focused item and the filter. A row handle is the row's index
    /// in the source list; the shown order (after CustomRowFilter and sorting) is kept apart, by visible index.
    /// </summary>
    public abstract class DataControlBase : Control
    {
        public const int InvalidRowHandle = -2147483647;

        public const int NewItemRowHandle = -2147483646;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(object), typeof(DataControlBase), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            "CurrentItem", typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentItemChanged));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>The filter as text; kept for the callers, the stand-in filters only through CustomRowFilter.</summary>
        public static readonly DependencyProperty FilterStringProperty = DependencyProperty.Register(
            "FilterString", typeof(string), typeof(DataControlBase), new PropertyMetadata(null));

        /// <summary>
        /// Ignored when rows are filtered, unlike DevExpress, where setting it filters the grid.
        /// </summary>
        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(
            "FilterCriteria", typeof(CriteriaOperator), typeof(DataControlBase), new PropertyMetadata(null));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>The focused row; follows the view's FocusedRowHandle.</summary>
        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string FilterString
        {
            get { return (string)GetValue(FilterStringProperty); }
            set { SetValue(FilterStringProperty, value); }
        }

        /// <summary>The view of the grid that owns <paramref name="element"/> (a column or the grid itself).</summary>
        public static DataViewBase GetActiveView(DependencyObject element)
        {
            if (element is GridControl grid)
                return grid.View;
            if (element is BaseColumn column)
                return (column.Parent as GridControl)?.View;
            return null;
        }

        protected abstract void OnItemsSourceChanged(object oldValue, object newValue);

        protected abstract void OnCurrentItemChanged(object newValue);

        protected abstract void OnSelectedItemChanged(object newValue);

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControlBase)d).OnItemsSourceChanged(e.OldValue, e.NewValue);
        }

        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControlBase)d).OnCurrentItemChanged(e.NewValue);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataControlBase)d).OnSelectedItemChanged(e.NewValue);
        }
    }

    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(DataViewBase), typeof(GridControl), new PropertyMetadata(null, OnViewChanged));

        private IList _Source = new ArrayList();
        private List<int> _VisibleHandles = new List<int>();
        private bool _SyncingSelection;
        private int _UpdateLocks;

        public GridControl()
        {
            Columns = new GridColumnCollection();
            Columns.CollectionChanged += Columns_CollectionChanged;
            TotalSummary = new GridSummaryItemCollection();
            GroupSummary = new GridSummaryItemCollection();
            SortInfo = new GridSortInfoCollection();
            SortInfo.CollectionChanged += (s, e) => RefreshData();
            SelectedItems = new ObservableCollection<object>();
        }

        public DataViewBase View
        {
            get { return (DataViewBase)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        public MultiSelectMode SelectionMode { get; set; } = MultiSelectMode.None;

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; } = AutoGenerateColumnsMode.None;

        /// <summary>The focused column; moved by the view's MoveNextCell.</summary>
        public GridColumn CurrentColumn { get; set; }

        /// <summary>The number of grouping levels; kept for the callers, the stand-in does not group rows.</summary>
        public int GroupCount { get; set; }

        public bool AutoExpandAllGroups { get; set; }

        public GridColumnCollection Columns { get; }

        public GridSummaryItemCollection TotalSummary { get; }

        public GridSummaryItemCollection GroupSummary { get; }

        /// <summary>Sorts ahead of the columns' own SortIndex.</summary>
        public GridSortInfoCollection SortInfo { get; }

        public ObservableCollection<object> SelectedItems { get; }

        public int VisibleRowCount
        {
            get { return _VisibleHandles.Count; }
        }

        /// <summary>The shown rows, in their shown order.</summary>
        public IList VisibleItems
        {
            get { return _VisibleHandles.Select(x => _Source[x]).ToList(); }
        }

        public event RowFilterEventHandler CustomRowFilter;

        public event SelectedItemChangedEventHandler SelectedItemChanged;

        /// <summary>Asks for the value of a custom total; raised only where totals are computed, and the stand-in computes none.</summary>
        public event EventHandler<CustomSummaryEventArgs> CustomSummary;

        public event CustomColumnSortEventHandler CustomColumnSort;

        public event GridColumnDataEventHandler CustomUnboundColumnData;

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? _Source[rowHandle] : null;
        }

        public object GetRowByListIndex(int listSourceRowIndex)
        {
            return GetRow(listSourceRowIndex);
        }

        /// <summary>
        /// Returns the index unchanged. In DevExpress, handles of data rows follow the shown sorted
        /// and grouped order, so once rows are sorted the two differ there but not here.
        /// </summary>
        public int GetRowHandleByListIndex(int listSourceRowIndex)
        {
            return IsValidRowHandle(listSourceRowIndex) ? listSourceRowIndex : InvalidRowHandle;
        }

        public int GetRowHandleByVisibleIndex(int visibleIndex)
        {
            return visibleIndex >= 0 && visibleIndex < _VisibleHandles.Count ? _VisibleHandles[visibleIndex] : InvalidRowHandle;
        }

        public int GetRowVisibleIndexByHandle(int rowHandle)
        {
            return _VisibleHandles.IndexOf(rowHandle);
        }

        internal bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < _Source.Count;
        }

        /// <summary>The stand-in makes no group rows, so no handle is a group row's.</summary>
        public bool IsGroupRowHandle(int rowHandle)
        {
            return false;
        }

        public bool IsGroupRowExpanded(int groupRowHandle)
        {
            return false;
        }

        public void ExpandGroupRow(int groupRowHandle)
        {
        }

        public int GetChildRowCount(int groupRowHandle)
        {
            return 0;
        }

        public int GetChildRowHandle(int groupRowHandle, int childIndex)
        {
            return InvalidRowHandle;
        }

        public object GetGroupRowValue(int groupRowHandle)
        {
            return null;
        }

        public void ClearGrouping()
        {
            foreach (var column in Columns)
                column.GroupIndex = -1;
            GroupCount = 0;
        }

        /// <summary>Groups the rows by the column of that field name, after any grouping already set.</summary>
        public void GroupBy(string fieldName)
        {
            var column = Columns[fieldName];
            if (column == null || column.GroupIndex >= 0)
                return;
            column.GroupIndex = GroupCount;
            GroupCount++;
        }

        /// <summary>Groups the rows by the column, as GroupBy(fieldName); the stand-in draws no groups, so expandAll changes nothing.</summary>
        public void GroupBy(GridColumn column, bool expandAll)
        {
            GroupBy(column.FieldName);
        }

        public object GetFocusedRow()
        {
            return View == null ? CurrentItem : GetRow(View.FocusedRowHandle);
        }

        private object GetCellValue(int rowHandle, string fieldName)
        {
            var column = Columns[fieldName];
            return column != null ? GetCellValue(rowHandle, column) : ItemMembers.GetValue(GetRow(rowHandle), fieldName);
        }

        public object GetCellValue(int rowHandle, GridColumn column)
        {
            if (!IsValidRowHandle(rowHandle) || column == null)
                return null;
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                var args = new GridColumnDataEventArgs(column, rowHandle, null, true);
                OnCustomUnboundColumnData(args);
                return args.Value;
            }
            return ItemMembers.GetValue(_Source[rowHandle], GetMemberPath(column));
        }

        /// <summary>The cell's value as text, formatted with the column's DisplayFormat when it has one.</summary>
        public string GetCellDisplayText(int rowHandle, GridColumn column)
        {
            var value = GetCellValue(rowHandle, column);
            if (value == null)
                return string.Empty;
            var format = column.EditSettings?.DisplayFormat;
            if (!string.IsNullOrEmpty(format) && value is IFormattable formattable)
                return format.Contains("{") ? string.Format(CultureInfo.CurrentCulture, format, value) : formattable.ToString(format, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Reads the source again and re-applies the row filter and the sorting.</summary>
        public void RefreshData()
        {
            if (_UpdateLocks > 0)
                return;
            _Source = ItemsSource == null ? new ArrayList() : ItemMembers.ToList(ItemsSource);
            var handles = Enumerable.Range(0, _Source.Count).Where(IsRowShown).ToList();
            var sortKeys = GetSortKeys();
            if (sortKeys.Count > 0)
                handles = handles.OrderBy(x => x, Comparer<int>.Create((a, b) => CompareRows(sortKeys, a, b))).ToList();
            _VisibleHandles = handles;
            View?.OnDataRefreshed();
        }

        /// <summary>The row's values are read when asked for; nothing is cached to refresh.</summary>
        public void RefreshRow(int rowHandle)
        {
        }

        /// <summary>Holds back <see cref="RefreshData"/> until the matching <see cref="EndDataUpdate"/>.</summary>
        public void BeginDataUpdate()
        {
            _UpdateLocks++;
        }

        public void EndDataUpdate()
        {
            if (_UpdateLocks > 0 && --_UpdateLocks == 0)
                RefreshData();
        }

        /// <summary>The stand-in shows no totals, so there is nothing to recompute.</summary>
        public void UpdateTotalSummary()
        {
        }

        /// <summary>
        /// Writes the layout as XML: the filter, then each named column's position, visibility, width, fixing,
        /// sorting, grouping and unbound settings. Each property is first offered to DXSerializer.AllowProperty
        /// handlers, which may leave it out.
        /// </summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // This GridLayout XML is the stub's own form, not the XtraSerializer XML that
            // DevExpress writes. A layout saved by DevExpress therefore restores nothing here.
            var layout = new XElement("GridLayout");
            if (DXSerializer.AllowProperty(this, FilterStringProperty) && FilterString != null)
                layout.SetAttributeValue(FilterStringProperty.Name, FilterString);
            foreach (var column in Columns.Where(x => !string.IsNullOrEmpty(x.Name)))
            {
                var element = new XElement("Column", new XAttribute("Name", column.Name));
                foreach (var property in LayoutProperties.Where(x => DXSerializer.AllowProperty(this, x)))
                {
                    var value = column.GetValue(property);
                    if (value != null)
                        element.SetAttributeValue(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
                }
                layout.Add(element);
            }
            new XDocument(layout).Save(stream);
        }

        /// <summary>Reads a layout written by <see cref="SaveLayoutToStream"/>, applying only the properties that DXSerializer.AllowProperty handlers allow.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            var layout = XDocument.Load(stream).Root;
            if (layout == null)
                return;
            BeginDataUpdate();
            try
            {
                var filter = layout.Attribute(FilterStringProperty.Name);
                if (filter != null && DXSerializer.AllowProperty(this, FilterStringProperty))
                    FilterString = filter.Value;
                foreach (var element in layout.Elements("Column"))
                {
                    var column = Columns.FirstOrDefault(x => x.Name == (string)element.Attribute("Name"));
                    if (column == null)
                        continue;
                    foreach (var property in LayoutProperties)
                    {
                        var attribute = element.Attribute(property.Name);
                        if (attribute != null && DXSerializer.AllowProperty(this, property))
                            column.SetValue(property, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                    }
                }
                var ordered = Columns.OrderBy(x => x.ColumnPosition < 0 ? int.MaxValue : x.ColumnPosition).ToList();
                for (int i = 0; i < ordered.Count; i++)
                {
                    int index = Columns.IndexOf(ordered[i]);
                    if (index != i)
                        Columns.Move(index, i);
                }
            }
            finally
            {
                EndDataUpdate();
            }
        }

        internal Type GetColumnType(ColumnBase column)
        {
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                if (column.UnboundDataType != null)
                    return column.UnboundDataType;
                switch (column.UnboundType)
                {
                    case UnboundColumnType.Integer: return typeof(int);
                    case UnboundColumnType.Decimal: return typeof(decimal);
                    case UnboundColumnType.String: return typeof(string);
                    case UnboundColumnType.Boolean: return typeof(bool);
                    default: return typeof(object);
                }
            }
            var path = GetMemberPath(column);
            if (string.IsNullOrEmpty(path))
                return null;
            if (_Source is ITypedList typedList && path.IndexOf('.') < 0)
                return typedList.GetItemProperties(null).Find(path, false)?.PropertyType;
            var row = _Source.Count > 0 ? _Source[0] : null;
            if (row == null)
                return null;
            int dot = path.LastIndexOf('.');
            var owner = dot < 0 ? row : ItemMembers.GetValue(row, path.Substring(0, dot));
            return owner == null ? null : TypeDescriptor.GetProperties(owner).Find(path.Substring(dot + 1), false)?.PropertyType;
        }

        internal void OnColumnsChanged()
        {
            int visibleIndex = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                Columns[i].ColumnPosition = i;
                Columns[i].VisibleIndex = Columns[i].Visible ? visibleIndex++ : -1;
            }
            RefreshData();
        }

        internal void OnFocusedRowHandleChanged(int rowHandle)
        {
            _SyncingSelection = true;
            try
            {
                var row = GetRow(rowHandle);
                CurrentItem = row;
                SelectedItem = row;
                // The selection always shrinks to the focused row, whatever SelectionMode says. In
                // DevExpress, Row mode keeps several rows selected.
                SelectedItems.Clear();
                if (row != null)
                    SelectedItems.Add(row);
            }
            finally
            {
                _SyncingSelection = false;
            }
        }

        protected virtual void OnCustomUnboundColumnData(GridColumnDataEventArgs e)
        {
            CustomUnboundColumnData?.Invoke(this, e);
        }

        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            Subscribe(oldValue, false);
            Subscribe(newValue, true);
            RefreshData();
            GenerateColumns();
            if (View != null)
                View.FocusedRowHandle = VisibleRowCount > 0 ? GetRowHandleByVisibleIndex(0) : InvalidRowHandle;
        }

        protected override void OnCurrentItemChanged(object newValue)
        {
            if (_SyncingSelection || View == null)
                return;
            int handle = newValue == null ? -1 : _Source.IndexOf(newValue);
            View.FocusedRowHandle = handle < 0 ? InvalidRowHandle : handle;
        }

        protected override void OnSelectedItemChanged(object newValue)
        {
            if (!_SyncingSelection)
                CurrentItem = newValue;
            SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs());
        }

        private static readonly DependencyProperty[] LayoutProperties =
        {
            BaseColumn.ColumnPositionProperty, BaseColumn.VisibleProperty, BaseColumn.WidthProperty, BaseColumn.FixedProperty,
            ColumnBase.SortIndexProperty, ColumnBase.SortModeProperty, ColumnBase.SortOrderProperty, GridColumn.GroupIndexProperty,
            ColumnBase.UnboundTypeProperty, ColumnBase.UnboundExpressionProperty,
        };

        private static string GetMemberPath(ColumnBase column)
        {
            return column.Binding is Binding binding && binding.Path != null ? binding.Path.Path : column.FieldName;
        }

        private bool IsRowShown(int rowHandle)
        {
            if (CustomRowFilter == null)
                return true;
            var args = new RowFilterEventArgs(rowHandle);
            CustomRowFilter(this, args);
            return args.Visible;
        }

        private List<Tuple<string, ListSortDirection>> GetSortKeys()
        {
            var keys = SortInfo.Select(x => Tuple.Create(x.FieldName, x.SortOrder)).ToList();
            foreach (var column in Columns.Where(x => x.SortIndex >= 0).OrderBy(x => x.SortIndex))
            {
                if (!keys.Any(x => x.Item1 == column.FieldName))
                    keys.Add(Tuple.Create(column.FieldName, column.SortOrder));
            }
            return keys;
        }

        private int CompareRows(List<Tuple<string, ListSortDirection>> sortKeys, int a, int b)
        {
            foreach (var key in sortKeys)
            {
                var column = Columns[key.Item1];
                var value1 = column != null ? GetCellValue(a, column) : GetCellValue(a, key.Item1);
                var value2 = column != null ? GetCellValue(b, column) : GetCellValue(b, key.Item1);
                int result = 0;
                bool handled = false;
                if (column != null && column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
                {
                    var args = new CustomColumnSortEventArgs(column, a, b);
                    CustomColumnSort(this, args);
                    handled = args.Handled;
                    result = args.Result;
                }
                if (!handled)
                    result = Comparer.Default.Compare(value1, value2);
                if (key.Item2 == ListSortDirection.Descending)
                    result = -result;
                if (result != 0)
                    return result;
            }
            return a.CompareTo(b);
        }

        private void GenerateColumns()
        {
            if (AutoGenerateColumns == AutoGenerateColumnsMode.None)
                return;
            PropertyDescriptorCollection properties = null;
            if (_Source is ITypedList typedList)
                properties = typedList.GetItemProperties(null);
            else if (_Source.Count > 0 && _Source[0] != null)
                properties = TypeDescriptor.GetProperties(_Source[0]);
            if (properties == null)
                return;
            foreach (PropertyDescriptor property in properties)
            {
                if (Columns[property.Name] == null)
                    Columns.Add(new GridColumn { FieldName = property.Name, Header = property.DisplayName });
            }
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ChildCollections.Update(e, AddLogicalChild, RemoveLogicalChild);
            OnColumnsChanged();
        }

        private void Source_Changed(object sender, EventArgs e)
        {
            RefreshData();
        }

        private void Subscribe(object source, bool subscribe)
        {
            var list = source == null ? null : ItemMembers.ToList(source);
            if (list is INotifyCollectionChanged observable)
            {
                if (subscribe)
                    observable.CollectionChanged += Source_Changed;
                else
                    observable.CollectionChanged -= Source_Changed;
            }
            else if (list is IBindingList bindingList)
            {
                if (subscribe)
                    bindingList.ListChanged += Source_Changed;
                else
                    bindingList.ListChanged -= Source_Changed;
            }
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            if (e.OldValue is DataViewBase oldView)
            {
                grid.RemoveLogicalChild(oldView);
                oldView.Grid = null;
            }
            if (e.NewValue is DataViewBase newView)
            {
                grid.AddLogicalChild(newView);
                newView.Grid = grid;
            }
        }
    }
}
