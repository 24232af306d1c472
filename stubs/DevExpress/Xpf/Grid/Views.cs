// Stand-in for the DevExpress WPF suite: the grid views, which hold the focused row and the view options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Export;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public enum GridViewNavigationStyle
    {
        Cell,
        Row,
        None,
    }

    /// <summary>
    /// Base of the grid views. <see cref="FocusedRowHandle"/> is the focused row (and the grid's CurrentItem);
    /// the view's events are raised where the stand-in itself changes what they report.
    /// </summary>
    public abstract class DataViewBase : Control
    {
        public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register(
            "FocusedRowHandle", typeof(int), typeof(DataViewBase),
            new FrameworkPropertyMetadata(DataControlBase.InvalidRowHandle, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFocusedRowHandleChanged));

        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(
            "AllowEditing", typeof(bool), typeof(DataViewBase), new PropertyMetadata(true));

        public static readonly RoutedEvent FocusedRowHandleChangedEvent = EventManager.RegisterRoutedEvent(
            "FocusedRowHandleChanged", RoutingStrategy.Direct, typeof(FocusedRowHandleChangedEventHandler), typeof(DataViewBase));

        public static readonly RoutedEvent CellValueChangedEvent = EventManager.RegisterRoutedEvent(
            "CellValueChanged", RoutingStrategy.Direct, typeof(CellValueChangedEventHandler), typeof(DataViewBase));

        public static readonly RoutedEvent CellValueChangingEvent = EventManager.RegisterRoutedEvent(
            "CellValueChanging", RoutingStrategy.Direct, typeof(CellValueChangedEventHandler), typeof(DataViewBase));

        protected DataViewBase()
        {
            RowCellMenuCustomizations = new ObservableCollection<object>();
            ColumnMenuCustomizations = new ObservableCollection<object>();
            GridMenu = new GridPopupMenu();
        }

        public GridControl Grid { get; internal set; }

        public DataControlBase DataControl
        {
            get { return Grid; }
        }

        public RowData FocusedRowData
        {
            get { return new RowData(this, FocusedRowHandle); }
        }

        /// <summary>The context menu of the rows and headers.</summary>
        public GridPopupMenu GridMenu { get; }

        /// <summary>The stand-in opens no cell editors, so no cell is ever being edited.</summary>
        public bool IsEditing
        {
            get { return false; }
        }

        public int FocusedRowHandle
        {
            get { return (int)GetValue(FocusedRowHandleProperty); }
            set { SetValue(FocusedRowHandleProperty, value); }
        }

        public object FocusedRow
        {
            get { return Grid?.GetRow(FocusedRowHandle); }
        }

        public bool AllowEditing
        {
            get { return (bool)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public GridViewNavigationStyle NavigationStyle { get; set; } = GridViewNavigationStyle.Cell;

        public string SearchString { get; set; }

        public bool IsRowCellMenuEnabled { get; set; } = true;

        /// <summary>Bar items and links added to the context menu of the rows.</summary>
        public ObservableCollection<object> RowCellMenuCustomizations { get; }

        /// <summary>Bar items and links added to the context menu of the column headers.</summary>
        public ObservableCollection<object> ColumnMenuCustomizations { get; }

        /// <summary>The visible columns in their shown order.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get
            {
                return Grid == null
                    ? new List<GridColumn>()
                    : Grid.Columns.Where(x => x.Visible).OrderBy(x => x.VisibleIndex).ToList();
            }
        }

        public event FocusedRowHandleChangedEventHandler FocusedRowHandleChanged
        {
            add { AddHandler(FocusedRowHandleChangedEvent, value); }
            remove { RemoveHandler(FocusedRowHandleChangedEvent, value); }
        }

        /// <summary>Raised where a cell value is edited; the stand-in opens no cell editors.</summary>
        public event CellValueChangedEventHandler CellValueChanged
        {
            add { AddHandler(CellValueChangedEvent, value); }
            remove { RemoveHandler(CellValueChangedEvent, value); }
        }

        /// <summary>Raised while a cell value is edited; the stand-in opens no cell editors.</summary>
        public event CellValueChangedEventHandler CellValueChanging
        {
            add { AddHandler(CellValueChangingEvent, value); }
            remove { RemoveHandler(CellValueChangingEvent, value); }
        }

        /// <summary>Focuses the next shown row; false at the last one.</summary>
        public bool MoveNextRow()
        {
            return MoveBy(1);
        }

        public void MoveFirstRow()
        {
            MoveFocusedRow(0);
        }

        public void MoveLastRow()
        {
            if (Grid != null)
                MoveFocusedRow(Grid.VisibleRowCount - 1);
        }

        /// <summary>Focuses the row shown at <paramref name="visibleIndex"/>.</summary>
        public void MoveFocusedRow(int visibleIndex)
        {
            if (Grid != null && visibleIndex >= 0 && visibleIndex < Grid.VisibleRowCount)
                FocusedRowHandle = Grid.GetRowHandleByVisibleIndex(visibleIndex);
        }

        /// <summary>Opens the focused cell's editor; the stand-in opens no cell editors.</summary>
        public void ShowEditor()
        {
        }

        /// <summary>Commits and closes the cell editor; the stand-in opens none.</summary>
        public void CloseEditor()
        {
        }

        /// <summary>Closes the cell editor without committing; the stand-in opens none.</summary>
        public void HideEditor()
        {
        }

        /// <summary>The stand-in has no column chooser window; columns are shown or hidden through Visible.</summary>
        public void ShowColumnChooser()
        {
        }

        /// <summary>The stand-in has no expression editor window; the column keeps its UnboundExpression.</summary>
        public void ShowUnboundExpressionEditor(ColumnBase column)
        {
        }

        /// <summary>The stand-in makes no row elements, so there is none to return.</summary>
        public FrameworkElement GetRowElementByRowHandle(int rowHandle)
        {
            return null;
        }

        /// <summary>Writes the visible columns and rows as tab-separated text (plain text, whatever the extension).</summary>
        public void ExportToXlsx(string filePath)
        {
            File.WriteAllLines(filePath, GetTextLines("\t", true, false), Encoding.UTF8);
        }

        /// <summary>
        /// The handle of the row whose element the mouse event came from: the first element up from its source
        /// whose data context is a row of the grid. Invalid when there is none.
        /// </summary>
        public int GetRowHandleByMouseEventArgs(MouseEventArgs e)
        {
            if (Grid == null || e == null)
                return DataControlBase.InvalidRowHandle;
            var element = e.OriginalSource as DependencyObject;
            while (element != null)
            {
                if (element is FrameworkElement fe && fe.DataContext != null)
                {
                    for (int handle = 0; Grid.IsValidRowHandle(handle); handle++)
                    {
                        if (ReferenceEquals(Grid.GetRow(handle), fe.DataContext))
                            return handle;
                    }
                }
                element = element is System.Windows.Media.Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? System.Windows.Media.VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            }
            return DataControlBase.InvalidRowHandle;
        }

        /// <summary>The header line (when asked for) and one line per shown row, cells joined by <paramref name="separator"/>.</summary>
        internal IEnumerable<string> GetTextLines(string separator, bool includeHeaders, bool quoteStrings)
        {
            if (Grid == null)
                yield break;
            var columns = VisibleColumns;
            if (includeHeaders)
                yield return string.Join(separator, columns.Select(x => Convert.ToString(x.Header ?? x.FieldName)));
            for (int i = 0; i < Grid.VisibleRowCount; i++)
            {
                int rowHandle = Grid.GetRowHandleByVisibleIndex(i);
                yield return string.Join(separator, columns.Select(x =>
                {
                    var text = Grid.GetCellDisplayText(rowHandle, x);
                    return quoteStrings && Grid.GetCellValue(rowHandle, x) is string ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
                }));
            }
        }

        /// <summary>Drops a focus on a row that is gone and brings the grid's current item up to date.</summary>
        internal void OnDataRefreshed()
        {
            if (Grid == null)
                return;
            if (!Grid.IsValidRowHandle(FocusedRowHandle) && FocusedRowHandle != DataControlBase.InvalidRowHandle)
                FocusedRowHandle = DataControlBase.InvalidRowHandle;
            else
                Grid.OnFocusedRowHandleChanged(FocusedRowHandle);
        }

        private bool MoveBy(int step)
        {
            if (Grid == null)
                return false;
            int index = Grid.GetRowVisibleIndexByHandle(FocusedRowHandle) + step;
            if (index < 0 || index >= Grid.VisibleRowCount)
                return false;
            FocusedRowHandle = Grid.GetRowHandleByVisibleIndex(index);
            return true;
        }

        private static void OnFocusedRowHandleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (DataViewBase)d;
            view.Grid?.OnFocusedRowHandleChanged((int)e.NewValue);
            view.RaiseEvent(new FocusedRowHandleChangedEventArgs(FocusedRowHandleChangedEvent, view, new RowData(view, (int)e.NewValue)));
        }
    }

    public abstract class GridViewBase : DataViewBase
    {
        public static readonly RoutedEvent ValidateRowEvent = EventManager.RegisterRoutedEvent(
            "ValidateRow", RoutingStrategy.Direct, typeof(GridRowValidationEventHandler), typeof(GridViewBase));

        public bool ShowGroupPanel { get; set; } = true;

        public bool ShowTotalSummary { get; set; }

        /// <summary>Raised where an edited row is committed; the stand-in opens no cell editors.</summary>
        public event GridRowValidationEventHandler ValidateRow
        {
            add { AddHandler(ValidateRowEvent, value); }
            remove { RemoveHandler(ValidateRowEvent, value); }
        }
    }

    public class TableView : GridViewBase
    {
        public static readonly RoutedEvent CustomRowAppearanceEvent = EventManager.RegisterRoutedEvent(
            "CustomRowAppearance", RoutingStrategy.Direct, typeof(CustomRowAppearanceEventHandler), typeof(TableView));

        public static readonly RoutedEvent RowDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "RowDoubleClick", RoutingStrategy.Direct, typeof(RowDoubleClickEventHandler), typeof(TableView));

        public TableView()
        {
            FormatConditions = new FormatConditionCollection();
        }

        public bool AutoWidth { get; set; }

        public bool ShowColumnHeaders { get; set; } = true;

        public bool ShowHorizontalLines { get; set; } = true;

        public bool ShowVerticalLines { get; set; } = true;

        public NewItemRowPosition NewItemRowPosition { get; set; } = NewItemRowPosition.None;

        public DataTemplate DataRowTemplate { get; set; }

        public bool ShowGroupedColumns { get; set; }

        public bool AllowBestFit { get; set; } = true;

        public bool PrintAutoWidth { get; set; } = true;

        public bool PrintColumnHeaders { get; set; } = true;

        /// <summary>The grid's filter as shown in the filter panel.</summary>
        public string FilterPanelText
        {
            get { return Grid?.FilterString ?? string.Empty; }
        }

        /// <summary>The selected rows' items.</summary>
        public IList SelectedRows
        {
            get { return Grid == null ? new List<object>() : Grid.SelectedItems.ToList(); }
        }

        public FormatConditionCollection FormatConditions { get; }

        /// <summary>Focuses the next visible column, or the first column of the next row after the last one.</summary>
        public void MoveNextCell()
        {
            var columns = VisibleColumns;
            if (Grid == null || columns.Count == 0)
                return;
            int index = Grid.CurrentColumn == null ? -1 : columns.IndexOf(Grid.CurrentColumn);
            if (index >= 0 && index == columns.Count - 1)
            {
                Grid.CurrentColumn = columns[0];
                MoveNextRow();
            }
            else
            {
                Grid.CurrentColumn = columns[index + 1];
            }
        }

        /// <summary>
        /// Writes the visible columns and rows to <paramref name="filePath"/>, with the options' separator, the headers
        /// when <see cref="PrintColumnHeaders"/> is set, and text values quoted for the WYSIWYG export type.
        /// </summary>
        public void ExportToCsv(string filePath, CsvExportOptionsEx options)
        {
            bool quote = options.ExportType == ExportType.WYSIWYG;
            File.WriteAllLines(filePath, GetTextLines(options.Separator, PrintColumnHeaders, quote), Encoding.UTF8);
        }

        /// <summary>Raised only by a view that paints rows; the stand-in paints none.</summary>
        public event CustomRowAppearanceEventHandler CustomRowAppearance
        {
            add { AddHandler(CustomRowAppearanceEvent, value); }
            remove { RemoveHandler(CustomRowAppearanceEvent, value); }
        }

        /// <summary>Raised where a drawn row is double-clicked; the stand-in draws no rows.</summary>
        public event RowDoubleClickEventHandler RowDoubleClick
        {
            add { AddHandler(RowDoubleClickEvent, value); }
            remove { RemoveHandler(RowDoubleClickEvent, value); }
        }

        /// <summary>Column widths come from the columns; the stand-in measures no cells.</summary>
        public void BestFitColumns()
        {
        }
    }

    public class CardView : GridViewBase
    {
    }
}
