// Stand-in for the DevExpress WPF suite: grid columns, summaries and format conditions.
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.XtraGrid;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Columns, total summaries and format conditions that the grid reads. Column changes that
    /// affect visibility or sorting call back into the owning GridControl. Unlike DevExpress, this
    /// stub keeps format conditions and unbound expressions without applying them.
    /// </summary>
    public enum FixedStyle
    {
        None,
        Left,
        Right,
    }

    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);

    /// <summary>The place and look of a column: header, visibility, position and width.</summary>
    public abstract class BaseColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(bool), typeof(BaseColumn), new PropertyMetadata(true, OnLayoutChanged));

        public static readonly DependencyProperty ColumnPositionProperty = DependencyProperty.Register(
            "ColumnPosition", typeof(int), typeof(BaseColumn), new PropertyMetadata(-1));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            "Width", typeof(double), typeof(BaseColumn), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register(
            "MinWidth", typeof(double), typeof(BaseColumn), new PropertyMetadata(0d));

        public static readonly DependencyProperty FixedProperty = DependencyProperty.Register(
            "Fixed", typeof(FixedStyle), typeof(BaseColumn), new PropertyMetadata(FixedStyle.None));

        /// <summary>
        /// A plain property here, not a dependency property as in DevExpress, so a binding cannot
        /// target it.
        /// </summary>
        public object Header { get; set; }

        public object HeaderToolTip { get; set; }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>The column's place among the visible columns, -1 when hidden.</summary>
        public int VisibleIndex { get; set; } = -1;

        /// <summary>The column's place among all the grid's columns.</summary>
        public int ColumnPosition
        {
            get { return (int)GetValue(ColumnPositionProperty); }
            set { SetValue(ColumnPositionProperty, value); }
        }

        public bool ShowInColumnChooser { get; set; } = true;

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public bool FixedWidth { get; set; }

        public FixedStyle Fixed
        {
            get { return (FixedStyle)GetValue(FixedProperty); }
            set { SetValue(FixedProperty, value); }
        }

        protected static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (((BaseColumn)d).Parent as GridControl)?.OnColumnsChanged();
        }
    }

    /// <summary>
    /// A data column: the row member it shows (<see cref="FieldName"/>, or <see cref="Binding"/>), how it is
    /// edited and sorted. An unbound column (<see cref="UnboundType"/> other than Bound) gets its values from
    /// the grid's CustomUnboundColumnData event.
    /// </summary>
    public abstract class ColumnBase : BaseColumn
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(
            "FieldName", typeof(string), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(
            "AllowEditing", typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));

        public static readonly DependencyProperty SortIndexProperty = DependencyProperty.Register(
            "SortIndex", typeof(int), typeof(ColumnBase), new PropertyMetadata(-1, OnLayoutChanged));

        public static readonly DependencyProperty SortModeProperty = DependencyProperty.Register(
            "SortMode", typeof(ColumnSortMode), typeof(ColumnBase), new PropertyMetadata(ColumnSortMode.Value, OnLayoutChanged));

        public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register(
            "SortOrder", typeof(ListSortDirection), typeof(ColumnBase), new PropertyMetadata(ListSortDirection.Ascending, OnLayoutChanged));

        public static readonly DependencyProperty UnboundTypeProperty = DependencyProperty.Register(
            "UnboundType", typeof(UnboundColumnType), typeof(ColumnBase), new PropertyMetadata(UnboundColumnType.Bound));

        public static readonly DependencyProperty UnboundExpressionProperty = DependencyProperty.Register(
            "UnboundExpression", typeof(string), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(
            "CellTemplate", typeof(DataTemplate), typeof(ColumnBase), new PropertyMetadata(null));

        public static readonly DependencyProperty EditSettingsProperty = DependencyProperty.Register(
            "EditSettings", typeof(BaseEditSettings), typeof(ColumnBase), new PropertyMetadata(null, OnEditSettingsChanged));

        public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent(
            "Validate", RoutingStrategy.Direct, typeof(GridCellValidationEventHandler), typeof(ColumnBase));

        private BaseEditSettings _DefaultEditSettings;

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public bool ReadOnly { get; set; }

        public DefaultBoolean AllowEditing
        {
            get { return (DefaultBoolean)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public DefaultBoolean AllowSorting { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowColumnFiltering { get; set; } = DefaultBoolean.Default;

        public int SortIndex
        {
            get { return (int)GetValue(SortIndexProperty); }
            set { SetValue(SortIndexProperty, value); }
        }

        public ColumnSortMode SortMode
        {
            get { return (ColumnSortMode)GetValue(SortModeProperty); }
            set { SetValue(SortModeProperty, value); }
        }

        public ListSortDirection SortOrder
        {
            get { return (ListSortDirection)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        public UnboundColumnType UnboundType
        {
            get { return (UnboundColumnType)GetValue(UnboundTypeProperty); }
            set { SetValue(UnboundTypeProperty, value); }
        }

        public Type UnboundDataType { get; set; }

        /// <summary>Kept for the callers; the stand-in does not evaluate expressions.</summary>
        public string UnboundExpression
        {
            get { return (string)GetValue(UnboundExpressionProperty); }
            set { SetValue(UnboundExpressionProperty, value); }
        }

        public bool AllowUnboundExpressionEditor { get; set; }

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public Style PrintCellStyle { get; set; }

        public BaseEditSettings EditSettings
        {
            get { return (BaseEditSettings)GetValue(EditSettingsProperty); }
            set { SetValue(EditSettingsProperty, value); }
        }

        /// <summary>The settings in use: <see cref="EditSettings"/>, or plain text settings when none are set.</summary>
        public BaseEditSettings ActualEditSettings
        {
            // Always falls back to text settings, unlike DevExpress, which picks the default
            // editor from the column's data type, such as a check box for bool.
            get { return EditSettings ?? (_DefaultEditSettings ?? (_DefaultEditSettings = new TextEditSettings())); }
        }

        /// <summary>Used instead of <see cref="FieldName"/> to read the row when set.</summary>
        public BindingBase Binding { get; set; }

        /// <summary>The type of the column's values, from the source's members or the unbound type.</summary>
        public Type FieldType
        {
            get { return (Parent as GridControl)?.GetColumnType(this); }
        }

        /// <summary>Raised where a cell value is edited; the stand-in opens no cell editors.</summary>
        public event GridCellValidationEventHandler Validate
        {
            add { AddHandler(ValidateEvent, value); }
            remove { RemoveHandler(ValidateEvent, value); }
        }

        private static void OnEditSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var column = (ColumnBase)d;
            if (e.OldValue != null)
                column.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                column.AddLogicalChild(e.NewValue);
        }
    }

    public class GridColumn : ColumnBase
    {
        public static readonly DependencyProperty GroupIndexProperty = DependencyProperty.Register(
            "GroupIndex", typeof(int), typeof(GridColumn), new PropertyMetadata(-1));

        public int GroupIndex
        {
            get { return (int)GetValue(GroupIndexProperty); }
            set { SetValue(GroupIndexProperty, value); }
        }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        /// <summary>The column bound to <paramref name="fieldName"/>, or null.</summary>
        public GridColumn this[string fieldName]
        {
            get
            {
                foreach (var column in this)
                {
                    if (column.FieldName == fieldName)
                        return column;
                }
                return null;
            }
        }
    }

    /// <summary>A total computed over a column of the grid's rows.</summary>
    public class GridSummaryItem : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(
            "FieldName", typeof(string), typeof(GridSummaryItem), new PropertyMetadata(null));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public string ShowInColumn { get; set; }

        public SummaryItemType SummaryType { get; set; } = SummaryItemType.Sum;
    }

    public class GridSummaryItemCollection : ObservableCollection<GridSummaryItem>
    {
    }

    /// <summary>A rule that formats cells or whole rows where <see cref="Expression"/> holds; kept, not applied.</summary>
    public class FormatCondition : FrameworkContentElement
    {
        public string Expression { get; set; }

        public bool ApplyToRow { get; set; }

        public string PredefinedFormatName { get; set; }
    }

    public class FormatConditionCollection : ObservableCollection<FormatCondition>
    {
    }
}
