/*
 * Adds editing, printing, export, layout-saving and loading-overlay behaviour to DevExpress WPF
 * grids (GridControl, TableView, PivotGridControl) and to the bar items that drive them. Per-grid
 * state lives in attached dependency properties set on the grids, views and columns: saved editing
 * settings for read-only toggling, the Enter-key navigation mode, a report title, the loading
 * overlay element and the total-summary menu switch. Bar-item commands take their target from
 * CommandTarget. When that is empty, they find the grid by walking the logical tree from the bar,
 * then run dialogs, preview windows and file export against it. Layouts are stored per user under
 * a key built from each grid's SerializationID. A serialization filter is attached only while a
 * layout is being saved or restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Data;
using DevExpress.Export;
using DevExpress.Utils;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Printing;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpf.Printing;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.Utils;
using MileLio.Entities;
using static MileLio.Commons.UI.Properties.Labels;

namespace MileLio.Commons.UI.Util
{
    /// <summary>
    /// Static helper made of extension methods and attached-property accessors. It keeps no fields
    /// of its own, so all state sits in dependency property values on the grids, views and columns
    /// passed in.
    /// </summary>
    public static class GridControlHelper
    {
        /// <summary>
        /// Value of the EnterMoveNextRow attached property. NONE leaves the Enter key to the grid,
        /// DOWN moves to the next data row and RIGHT moves to the next cell.
        /// </summary>
        public enum EnterMoveNextRowType
        {
            NONE,
            DOWN,
            RIGHT
        }

        /// <summary>
        /// Callback run by HandleSearch. It receives the same WaitCursorHelper that was passed to
        /// HandleSearch, which may be null.
        /// </summary>
        public delegate void HandleSearchEventHandler(WaitCursorHelper waitCursor);
       

        /// <summary>
        /// Marker text: any grid whose SerializationID contains it is skipped by both SaveLayout
        /// and RestoreLayout, with no error.
        /// </summary>
        public const string DO_NOT_SAVE_GRID_LAYOUT = "DO_NOT_SAVE";

        /// <summary>
        /// Holds a column's AllowEditing value from before SetGridControlReadOnly forced it to
        /// False. The default is null, meaning nothing was saved, and in that case
        /// ReSetColumnAllowEditing leaves the column as it is.
        /// </summary>
        public static readonly DependencyProperty TempAllowEditingProperty =
            DependencyProperty.RegisterAttached("TempAllowEditing", typeof(DefaultBoolean?), typeof(GridColumn), new PropertyMetadata(null));

        /// <summary>
        /// Holds the view's NewItemRowPosition from before read-only mode hid the new-item row. It
        /// has no metadata, so an unset value reads as the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty TempNewItemPositionProperty =
            DependencyProperty.RegisterAttached("TempNewItemPosition", typeof(NewItemRowPosition), typeof(GridColumn));

        /// <summary>
        /// Holds the view's NavigationStyle from before read-only mode set it to None. As with the
        /// new-item position, an unset value reads as the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty TempNavigationStyleProperty =
            DependencyProperty.RegisterAttached("TempNavigationStyle", typeof(GridViewNavigationStyle), typeof(GridColumn));

        /// <summary>
        /// Title attached to a GridControl or PivotGridControl. When it is not blank,
        /// PrintGridPreview uses it in place of its reportTitle argument.
        /// </summary>
        public static readonly DependencyProperty ReporteTitleProperty =
            DependencyProperty.RegisterAttached("ReporteTitle", typeof(string), typeof(GridControlHelper), new FrameworkPropertyMetadata(OnReporteTitleChanged));


        /// <summary>
        /// The old value is stored only when the column actually changes. A column that already has
        /// the requested value keeps whatever was saved earlier, or nothing, so restoring later
        /// does not override its original setting.
        /// </summary>
        private static void SetCollumnAllowEditing(GridColumn column, DefaultBoolean allow)
        {
            if (column.AllowEditing != allow)
            {
                column.SetValue(TempAllowEditingProperty, column.AllowEditing);
                column.AllowEditing = allow;
            }
        }

        private static void ReSetColumnAllowEditing(GridColumn column)
        {
            // Reading through "as DefaultBoolean?" gives null when the property was never set, so
            // columns that read-only mode never touched are skipped.
            DefaultBoolean? tmp = column.GetValue(TempAllowEditingProperty) as DefaultBoolean?;
            if (tmp.HasValue)
                column.AllowEditing = tmp.Value;
        }

        /// <summary>
        /// The view must be a TableView, because the cast throws otherwise. Each call overwrites
        /// the saved value with the current one, so two read-only calls in a row leave None as the
        /// saved position.
        /// </summary>
        private static void SetGridNewItemPosition(GridViewBase view, NewItemRowPosition newItemPosition)
        {
            view.SetValue(TempNewItemPositionProperty, ((TableView)view).NewItemRowPosition);
            ((TableView)view).NewItemRowPosition = newItemPosition;
        }

        /// <summary>
        /// Restores whatever was saved. If nothing was saved, the enum's zero value from the
        /// property default is applied.
        /// </summary>
        private static void ReSetGridNewItemPosition(GridViewBase view)
        {
            ((TableView)view).NewItemRowPosition = (NewItemRowPosition)view.GetValue(TempNewItemPositionProperty);
        }

        /// <summary>
        /// The current navigation style is stored before being replaced, so
        /// ReSetGridNavigationStyle can put it back.
        /// </summary>
        private static void SetGridNavigationStyle(GridViewBase view, GridViewNavigationStyle navigationStyle)
        {
            view.SetValue(TempNavigationStyleProperty, ((DataViewBase)view).NavigationStyle);
            ((DataViewBase)view).NavigationStyle = navigationStyle;
        }

        /// <summary>
        /// Reads the stored style back. If nothing was saved, it gets the property's default value
        /// instead.
        /// </summary>
        private static void ReSetGridNavigationStyle(GridViewBase view)
        {
            ((DataViewBase)view).NavigationStyle = (GridViewNavigationStyle)view.GetValue(TempNavigationStyleProperty);
        }

        public static string GetReporteTitle(DependencyObject element)
        {
            return (string)element.GetValue(ReporteTitleProperty);
        }

        public static void SetReporteTitle(DependencyObject element, string value)
        {
            element.SetValue(ReporteTitleProperty, value);
        }

        public static void OnReporteTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }


        #region EnterMoveNextRow

        /// <summary>
        /// Attached to a TableView with NONE as the default. Its change callback attaches or
        /// detaches the Enter-key handler, so setting the property in XAML is enough to switch the
        /// behaviour on or off.
        /// </summary>
        public static readonly DependencyProperty EnterMoveNextRowProperty =
          DependencyProperty.RegisterAttached("EnterMoveNextRow",
          typeof(EnterMoveNextRowType),
          typeof(GridControlHelper),
          new FrameworkPropertyMetadata(EnterMoveNextRowType.NONE, FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, new PropertyChangedCallback(OnEnterMoveNextRowChanged)));

        public static EnterMoveNextRowType GetEnterMoveNextRow(DependencyObject d)
        {
            return (EnterMoveNextRowType)d.GetValue(EnterMoveNextRowProperty);
        }

        public static void SetEnterMoveNextRow(DependencyObject d, EnterMoveNextRowType value)
        {
            d.SetValue(EnterMoveNextRowProperty, value);
        }

        /// <summary>
        /// A target that is not a TableView raises an ErrorDeProgramacionException. It is caught
        /// here and passed to ExceptionHandler together with the sender, so it does not escape into
        /// the property system.
        /// </summary>
        private static void OnEnterMoveNextRowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                TableView tableView = sender as TableView;
                if (tableView == null)
                    throw new ErrorDeProgramacionException(StringUtils.FormatString("{0} debe ser un tableview", sender));

                var value = (EnterMoveNextRowType)e.NewValue;
                // DOWN and RIGHT share one handler, which reads the current mode on every key
                // press. Any other value detaches it. RemoveHandler matches the new delegate
                // against the one added earlier because both wrap the same static method.
                switch (value)
                {
                    case EnterMoveNextRowType.DOWN:
                    case EnterMoveNextRowType.RIGHT:
                        // Using the preview event lets the handler run before the grid's own key
                        // handling, which it can then suppress by setting Handled.
                        tableView.AddHandler(TableView.PreviewKeyDownEvent, new KeyEventHandler(TableView_PreviewKeyDown));
                        break;
                    default:
                        tableView.RemoveHandler(TableView.PreviewKeyDownEvent, new KeyEventHandler(TableView_PreviewKeyDown));
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, sender);
            }
        }

        /// <summary>
        /// Forwards the key to MoveToNextEditableCellOnEnter, which does all the work. Senders that
        /// are not a TableView are ignored.
        /// </summary>
        private static void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TableView gridView = sender as TableView;
            if (gridView == null) return;

            MoveToNextEditableCellOnEnter(gridView, e);
        }
        #endregion

        /// <summary>
        /// Runs for exported cells outside the header. In string-like columns (String or Object
        /// unbound type, or a string field type) the value is wrapped in double quotes, so ABC is
        /// written as "ABC", and the cell is marked handled. The cast assumes the export source is
        /// a GridViewExportHelper over grid columns and rows.
        /// </summary>
        private static void options_CustomizeCell(DevExpress.Export.CustomizeCellEventArgs e)
        {
            GridViewExportHelper<ColumnWrapper, RowBaseWrapper> gridViewExportHelper = e.DataSourceOwner as GridViewExportHelper<ColumnWrapper, RowBaseWrapper>;
            ColumnWrapper oColum = gridViewExportHelper.GetColumn(e.ColumnFieldName);
            ColumnBase type = oColum.Column;

            if (e.AreaType != SheetAreaType.Header)
            {
                if (type.UnboundType == DevExpress.Data.UnboundColumnType.String || type.UnboundType == DevExpress.Data.UnboundColumnType.Object
                    || type.FieldType != null && type.FieldType == typeof(string))
                {
                    e.Value = String.Format("\"{0}\"", e.Value);
                    e.Handled = true;
                }
            }
        }

        #region Generic code
        /// <summary>
        /// Only Enter is handled. Every other key passes through untouched, and Handled stays
        /// false.
        /// </summary>
        public static void MoveToNextEditableCellOnEnter(this TableView gridTableView, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                EnterMoveNextRowType? mode = GetEnterMoveNextRow(gridTableView);
                int focusedRowHandle = gridTableView.FocusedRowHandle;
                // A focused handle of -2147483647 is treated as no usable focused row, so Enter is
                // left to the grid unchanged.
                if (focusedRowHandle == -2147483647)
                    return;

                if (mode == null || mode == EnterMoveNextRowType.NONE)
                    return;

                // Captured before CloseEditor, because closing the editor clears IsEditing. It
                // decides whether read-only or non-editable columns are skipped.
                var isEditingFinal = gridTableView.IsEditing;

                gridTableView.CloseEditor();

                if (mode == EnterMoveNextRowType.RIGHT)
                {
                    gridTableView.MoveNextCell();

                    // Skipping happens only when the user was editing. While the user is merely
                    // navigating, Enter lands on the next cell even if that cell cannot be edited.
                    if (isEditingFinal)
                        while (gridTableView.Grid.CurrentColumn.ReadOnly || gridTableView.Grid.CurrentColumn.AllowEditing == DefaultBoolean.False)
                        {
                            gridTableView.MoveNextCell();

                            // The loop stops at the last visible column or after wrapping to the
                            // first one, so a row with no editable cells cannot loop forever.
                            // Example: with four visible columns and only column 0 editable, Enter
                            // while editing column 0 moves to 1, then 2, then stops at 3.
                            if (gridTableView.Grid.CurrentColumn.VisibleIndex == gridTableView.VisibleColumns.Count - 1)
                            {//no mover mas
                                break;
                            }
                            if (gridTableView.Grid.CurrentColumn.VisibleIndex == 0)
                            {//no mover mas
                                break;
                            }
                        }

                    //saltarse el grupo
                    while (gridTableView.Grid.IsGroupRowHandle(gridTableView.FocusedRowHandle))
                    {
                        //saltarse el grupo
                        gridTableView.Grid.ExpandGroupRow(gridTableView.FocusedRowHandle);
                        // Group rows are expanded and stepped over until a data row has focus, so
                        // the editor opened below always sits on a data row.
                        gridTableView.MoveNextRow();
                    }
                }
                else
                {
                    // DOWN always moves to the next row without checking whether the column is
                    // editable, then passes group rows the same way as RIGHT.
                    gridTableView.MoveNextRow();
                    //saltarse el grupo
                    while (gridTableView.Grid.IsGroupRowHandle(gridTableView.FocusedRowHandle))
                    {
                        gridTableView.Grid.ExpandGroupRow(gridTableView.FocusedRowHandle);
                        gridTableView.MoveNextRow();
                    }
                }

                //mostrar el editor
                gridTableView.ShowEditor();

                // Marking the key handled keeps the grid's own Enter processing from running after
                // this move.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts the user into the first editable cell of the first data row. It is meant for a grid
        /// that has just been filled, where row 0 exists.
        /// </summary>
        public static void OpenFirstEditableCellEditor(this TableView gridTableView)
        {
            //ir al primer registro
            gridTableView.FocusedRowHandle = 0;
            // The editor is opened here and again at the end, once focus has settled on an
            // editable cell of a data row.
            gridTableView.ShowEditor();

            gridTableView.MoveFirstRow();
            // Same column-skipping as the RIGHT branch of the Enter handler, but it always runs.
            // It stops at the last visible column or on wrapping to the first.
            while (gridTableView.Grid.CurrentColumn.ReadOnly || gridTableView.Grid.CurrentColumn.AllowEditing == DefaultBoolean.False)
            {
                gridTableView.MoveNextCell();

                if (gridTableView.Grid.CurrentColumn.VisibleIndex == gridTableView.VisibleColumns.Count - 1)
                {//no mover mas
                    break;
                }
                if (gridTableView.Grid.CurrentColumn.VisibleIndex == 0)
                {//no mover mas
                    break;
                }
            }

            //saltarse el grupo
            while (gridTableView.Grid.IsGroupRowHandle(gridTableView.FocusedRowHandle))
            {
                //saltarse el grupo
                gridTableView.Grid.ExpandGroupRow(gridTableView.FocusedRowHandle);
                // Any group row in focus is expanded and passed over until focus reaches a data
                // row.
                gridTableView.MoveNextRow();
            }

            //mostrar el editor
            gridTableView.ShowEditor();
        }

        /// <summary>
        /// Read-only mode turns off the row-cell menu, hides the new-item row and sets every
        /// column's AllowEditing to False, storing the old values in the Temp attached properties.
        /// Passing false restores them. The navigation style is touched only when canChangeFocus is
        /// false, so the restoring call must pass the same canChangeFocus as the read-only call for
        /// the saved style to be put back.
        /// </summary>
        public static void SetGridControlReadOnly(this GridControl gridcontrol, bool readOnly, bool canChangeFocus)
        {
            ((TableView)gridcontrol.View).IsRowCellMenuEnabled = !readOnly;

            if (readOnly)
            {
                SetGridNewItemPosition((TableView)gridcontrol.View, NewItemRowPosition.None);
                // ToList takes a snapshot of the columns before each one is changed.
                gridcontrol.Columns.ToList().ForEach(x => SetCollumnAllowEditing(x, DefaultBoolean.False));
            }
            else
            {
                ReSetGridNewItemPosition((TableView)gridcontrol.View);
                gridcontrol.Columns.ToList().ForEach(x => ReSetColumnAllowEditing(x));
            }

            if (!canChangeFocus)
            {
                if (readOnly)
                    SetGridNavigationStyle((TableView)gridcontrol.View, GridViewNavigationStyle.None);
                else
                    ReSetGridNavigationStyle((TableView)gridcontrol.View);
            }
        }

        /// <summary>
        /// Throws an ErrorDeProgramacionException for any view that is not a TableView.
        /// </summary>
        public static void ReloadTableViewEditableColumnsStyle(this GridControl grid)
        {
            if (grid.View is TableView)
            {
                TableView view = grid.View as TableView;

                //reaplicar estilos
                var temp = view.Style;
                // Setting Style to null and then back forces WPF to apply the same style again.
                // Reassigning the same value on its own raises no change, so without the null step
                // the setters and triggers would not be re-evaluated.
                view.Style = null;
                view.Style = temp;
                foreach (GridColumn column in grid.Columns)
                {
                    temp = column.Style;
                    column.Style = null;
                    column.Style = temp;
                }
            }
            else throw new ErrorDeProgramacionException("Solo se puede llamar a 'ReloadTableViewEditableColumnsStyle' con una grid cuya view sea una TableView");
        }

        /// <summary>
        /// Any exception from the fit is swallowed, so a failed fit leaves the column widths as
        /// they were. Views that are not a TableView throw an ErrorDeProgramacionException instead.
        /// </summary>
        public static void BestFitColumns(this GridControl grid)
        {
            if (grid.View is TableView)
            {
                try
                {
                    ((TableView)grid.View).BestFitColumns();
                }
                catch
                { }
            }
            else throw new ErrorDeProgramacionException("Solo se puede llamar a 'BestFitColumnsIfNecesary' con una grid cuya view sea una TableView");
        }

        /// <summary>
        /// Fits the columns only when the view's AllowBestFit is set, and swallows any error the
        /// fit raises.
        /// </summary>
        public static void BestFitColumns(this TableView view)
        {
            try
            {
                if (view.AllowBestFit)
                    view.BestFitColumns();
            }
            catch { }
        }

        /// <summary>
        /// Moving focus to handle -1 and back raises focused-row changes even though the same row
        /// ends up focused. Handlers and bindings that follow the focused row then refresh.
        /// </summary>
        public static void ChangeFocusedRowAndSetBack(this GridControl control)
        {
            var row = control.View.FocusedRowHandle;
            control.View.FocusedRowHandle = -1;
            control.View.FocusedRowHandle = row;
        }

        /// <summary>
        /// Returns null when the row at that handle is missing or is not a T.
        /// </summary>
        public static T GetRow<T>(this GridControl grid, int rowHandle) where T : class
        {
            return grid.GetRow(rowHandle) as T;
        }

        /// <summary>
        /// Group rows and the -2147483647 handle give null, so callers only ever get data-row
        /// items.
        /// </summary>
        public static T GetFocusedItem<T>(this GridControl grid) where T : class
        {
            if (grid.IsGroupRowHandle(grid.View.FocusedRowHandle) || grid.View.FocusedRowHandle == -2147483647)
                return default(T);
            else
                return grid.GetFocusedRow() as T;
        }

        /// <summary>
        /// Returns the focused group row's value cast to T. It returns null on a data row or when
        /// the value is not a T.
        /// </summary>
        public static T GetFocusedGroup<T>(this GridControl grid) where T : class
        {
            if (!grid.IsGroupRowHandle(grid.View.FocusedRowHandle))
                return default(T);
            else
                return grid.GetGroupRowValue(grid.View.FocusedRowHandle) as T;
        }

        /// <summary>
        /// Removes the focused item from list and returns it. When no data row of type T is
        /// focused, it returns null and changes nothing.
        /// </summary>
        public static T RemoveFromGrid<T>(this GridControl grid, ICollection<T> list, bool useRemoveWithDelete = false) where T : class
        {
            T focusedItem = grid.GetFocusedItem<T>();
            if (focusedItem != null)
            {
                // StartNulleableTracking is called on ISTEntity items before they leave the list.
                if (focusedItem is ISTEntity)
                {
                    (focusedItem as ISTEntity).StartNulleableTracking();
                }

                //se tiene que cerrar si no no se muestra si no se inserta otro!
                grid.View.HideEditor();

                // A TrackableCollection removes the item with RemoveWithDelete or plain Remove,
                // chosen by useRemoveWithDelete. Any other collection uses ICollection.Remove and
                // ignores the flag.
                if (list is TrackableCollection<T>)
                {
                    if (useRemoveWithDelete)
                        (list as TrackableCollection<T>).RemoveWithDelete(focusedItem);
                    else
                        (list as TrackableCollection<T>).Remove(focusedItem);
                }
                else
                    list.Remove(focusedItem);

                // After removal, if focus is left without a data row (for example after removing
                // the last row), focus moves to the last row.
                if (grid.GetFocusedItem<T>() == null)
                    grid.View.MoveLastRow();
            }

            return focusedItem;
        }

        /// <summary>
        /// Calls casoUso.SetModified only when the cell value really changed: from null to a value,
        /// from a value to null, or between two values that are not Equals. Two nulls, or a boxed 5
        /// replaced by another boxed 5, leave the state untouched.
        /// </summary>
        public static void SetModified(this GridControl grid, CellValueChangedEventArgs args, CasoUso casoUso)
        {
            if (args.Value != null && args.OldValue == null)
                casoUso.SetModified(grid);
            else if (args.Value == null && args.OldValue != null)
                casoUso.SetModified(grid);
            else if (args.Value != null && args.OldValue != null)
                if (!args.Value.Equals(args.OldValue))
                    casoUso.SetModified(grid);
        }

        /// <summary>
        /// Returns null when the grid's view is not a TableView.
        /// </summary>
        public static TableView GetTableView(this GridControl grid)
        {
            return grid.View as TableView;
        }

        #endregion        

        #region Printconfig

        /// <summary>
        /// The grid that the item's bar serves, for an item with no CommandTarget: the nearest
        /// GridControl around the container the bar docks in (or around the tool bar that holds
        /// the item); null when there is none.
        /// </summary>
        public static GridControl GetGridOfBar(this BarItem item)
        {
            // For an item declared in a BarManager, the logical parent is the manager itself. For
            // any other parent the bar lookup is skipped, and the climb starts from that parent.
            DependencyObject lugar = LogicalTreeHelper.GetParent(item);
            BarManager manager = lugar as BarManager;
            // Finds the bar with a link whose BarItemName equals the item's Name. An unnamed item,
            // or links pointing to other names, find no bar.
            Bar bar = manager?.Bars.FirstOrDefault(b => b.ItemLinks.OfType<BarItemLink>().Any(l => l.BarItemName == item.Name));
            // A docked bar is shown inside the container named by DockInfo.ContainerName. Starting
            // the climb there finds the grid near where the bar is shown, not near where the
            // manager is declared.
            if (bar?.DockInfo != null && manager.FindName(bar.DockInfo.ContainerName) is DependencyObject contenedor)
                lugar = contenedor;
            // Climbs one ancestor at a time and searches each ancestor's whole logical subtree, so
            // the grid inside the nearest ancestor that holds one wins. Example: a bar docked in a
            // panel beside a grid finds that grid at the panel's common parent.
            for (; lugar != null; lugar = LogicalTreeHelper.GetParent(lugar))
            {
                GridControl grid = GridWithin(lugar);
                if (grid != null)
                    return grid;
            }
            return null;
        }

        private static GridControl GridWithin(DependencyObject element)
        {
            if (element is GridControl grid)
                return grid;
            // Depth-first search in logical child order that returns the first GridControl found.
            // Children that are not DependencyObjects, such as plain strings, are skipped.
            return LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Select(GridWithin).FirstOrDefault(g => g != null);
        }

        /// <summary>
        /// Asks for landscape or portrait, then opens an A4 print preview with the report header
        /// and footer templates for a TableView or PivotGridControl set as the BarItem's
        /// CommandTarget (when it has none, the grid of its bar becomes it). A ReporteTitle
        /// attached to the grid overrides the reportTitle argument.
        /// If the user cancels, nothing is shown.
        /// </summary>
        public static void PrintGridPreview(this BarItem item, Window owner, Sucursal sucursal, Usuario user, string reportTitle, WaitCursorHelper wait, string aditionalInfo = null
            , DataTemplate headerTemplate = null, object headerTemplateDataContext = null, DataTemplate footerTemplate = null)
        {
            // With a null owner, the main window becomes the owner of the preview window.
            if (owner == null)
                owner = Application.Current.MainWindow;

            string prefilter;
            // The found grid's View is stored in CommandTarget, so later calls on the same item
            // reuse it without searching again.
            if (item.CommandTarget == null)
                item.CommandTarget = item.GetGridOfBar()?.View;
            TableView gridView = item.CommandTarget as TableView;
            PivotGridControl pivotGridControl = item.CommandTarget as PivotGridControl;
            if (gridView == null && pivotGridControl == null)
                throw new ErrorDeProgramacionException("No se le seteó la TableView o la PivotGridControl en el CommandTarget al BarButtonItem 'PrintPreviewGrid'");

            Window win = owner;
            if (win == null)
                win = Application.Current.MainWindow;

            // A blank title falls back to the resource label used for grid previews.
            if (reportTitle.IsNullOrWhiteSpace())
                reportTitle = GridControl_PrintGridPreview_Title;

            // Yes means landscape and No means portrait. Cancel returns before any document is
            // built. The question is always owned by the main window, whatever owner was passed.
            var res = MessageHandler.ShowConfirmationMessageCancel(Application.Current.MainWindow, "Seleccione un formato para la vista previa", wait, GridControl_Preview_Apaisado, GridControl_Preview_Retrato);
            if (res == MessageConfirmationResult.Cancel)
                return;

            if (gridView != null)
            {
                // ReporteTitle is read from the GridControl that owns the view, not from the view.
                var val = GetReporteTitle(gridView.Grid);
                if (!val.IsNullOrWhiteSpace())
                    reportTitle = val;
                // The view's filter panel text is kept so it can be appended to the header's Tag.
                prefilter = gridView.FilterPanelText;

                PrintableControlLink link = new PrintableControlLink(gridView);
                if (headerTemplate == null)
                {
                    headerTemplate = Application.Current.FindResource("PrintGridPageHeader") as DataTemplate;
                }
                link.ReportHeaderTemplate = headerTemplate;

                // The default header data carries the title, the sucursal's Nombre and the
                // employee NombreApellido of the user (each empty when missing), plus
                // aditionalInfo.
                if (headerTemplateDataContext == null)
                    headerTemplateDataContext = new PrintReporteHeaderContent() { Title = reportTitle, Sucursal = sucursal != null ? sucursal.Nombre : "", User = user?.Empleado != null ? user.Empleado.NombreApellido : "", AdditionalInfo = aditionalInfo };

                var headerContent = headerTemplateDataContext as PrintReporteHeaderContent;
                // A headerTemplateDataContext passed in by the caller must be a
                // PrintReporteHeaderContent: the "as" cast gives null otherwise, and reading Tag
                // throws. The default object has no Tag, so filter text is added only when a
                // caller set one.
                if (headerContent.Tag != null)
                    headerContent.Tag = headerContent.Tag + prefilter;
                link.ReportHeaderData = headerTemplateDataContext;

                if (footerTemplate == null)
                    footerTemplate = Application.Current.FindResource("PrintGridPageFooter") as DataTemplate;
                link.PageFooterTemplate = footerTemplate;
                link.PaperKind = PaperKind.A4;

                if (res == MessageConfirmationResult.Yes)
                    link.Landscape = true;

                if (res == MessageConfirmationResult.No)
                    link.Landscape = false;

                // Margins are 5 on every side, against 20 in the Excel export.
                link.Margins = new Margins(5, 5, 5, 5);

                DocumentPreviewWindow wndw = new DocumentPreviewWindow() { Title = reportTitle, Owner = owner };
                wndw.PreviewControl.DocumentSource = link;
                // The document is created after the link is attached to the preview control.
                // Passing true lets the pages build in the background while the dialog opens.
                link.CreateDocument(true);

                // TemporaryDispose and TemporaryUnDispose bracket the modal ShowDialog, which
                // blocks until the user closes the preview.
                wait.TemporaryDispose();
                wndw.ShowDialog();
                wait.TemporaryUnDispose();
            }

            if (pivotGridControl != null)
            {
                // Filter fields that are not in use are left out of the printed pivot.
                pivotGridControl.PrintUnusedFilterFields = false;

                // The filter text starts with the PrefilterCriteria string and a line break when
                // that string is not blank. A line is then added for each field that has filter
                // values. For a Region field, that line starts with "Region= ( ", continues with
                // its included values passed through Flatten(",") and ends with ")".
                prefilter = pivotGridControl.PrefilterCriteria.ToStringOrEmpty() ?? "";
                if (!prefilter.IsNullOrWhiteSpace())
                    prefilter += Environment.NewLine;

                pivotGridControl.Fields.Where(x => !x.FilterValues.IsEmpty).ToList().ForEach(x =>
                {
                    prefilter += x.FieldName + "= ( " + ((Object[])x.FilterValues.ValuesIncluded).Flatten(",") + ")" + Environment.NewLine;
                });

                var val = GetReporteTitle(pivotGridControl);
                if (!val.IsNullOrWhiteSpace())
                    reportTitle = val;

                // From here on, the link setup is the same as in the TableView branch, but built
                // over the pivot control.
                PrintableControlLink link = new PrintableControlLink(pivotGridControl);
                if (headerTemplate == null)
                    headerTemplate = Application.Current.FindResource("PrintGridPageHeader") as DataTemplate;
                link.ReportHeaderTemplate = headerTemplate;

                if (headerTemplateDataContext == null)
                    headerTemplateDataContext = new PrintReporteHeaderContent() { Title = reportTitle, Sucursal = sucursal != null ? sucursal.Nombre : "", User = user?.Empleado != null ? user.Empleado.NombreApellido : "", AdditionalInfo = aditionalInfo };

                var headerContent = headerTemplateDataContext as PrintReporteHeaderContent;
                if (headerContent.Tag != null)
                    headerContent.Tag = headerContent.Tag + prefilter;
                link.ReportHeaderData = headerTemplateDataContext;

                if (footerTemplate == null)
                    footerTemplate = Application.Current.FindResource("PrintGridPageFooter") as DataTemplate;
                link.PageFooterTemplate = footerTemplate;
                link.PaperKind = PaperKind.A4;

                if (res == MessageConfirmationResult.Yes)
                    link.Landscape = true;

                if (res == MessageConfirmationResult.No)
                    link.Landscape = false;

                link.Margins = new Margins(5, 5, 5, 5);

                DocumentPreviewWindow wndw = new DocumentPreviewWindow() { Title = reportTitle, Owner = owner };
                wndw.PreviewControl.DocumentSource = link;
                link.CreateDocument(true);

                wait.TemporaryDispose();
                wndw.ShowDialog();
                wait.TemporaryUnDispose();
            }
        }

        /// <summary>
        /// Exports the CommandTarget TableView (the grid of the bar when none is set) to XLSX or
        /// CSV, or a PivotGridControl to XLSX only.
        /// CSV number formatting is changed on the thread culture, and finally always puts back the
        /// clone saved at the start.
        /// </summary>
        public static void ExportGridToExcel(this BarItem item)
        {
            // These defaults prefill the CSV options popup. A pivot grid or an XLSX export never
            // changes them.
            string decimalSeparator = ".";
            string fieldSeparator = ";";
            bool includeHeaders = true;
            bool quoteStrings = false;
            // Used as the separator when the popup returns a null separator. Its occurrences are
            // stripped from the written file after export.
            string visString = "@#$";

            // The culture is cloned twice. One copy is kept for the finally block, and the other
            // becomes the thread culture, whose NumberFormat the CSV export changes. A clone is
            // writable even when CurrentCulture is read-only, and the saved copy stays unchanged.
            CultureInfo currentCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            Thread.CurrentThread.CurrentCulture = (CultureInfo)currentCulture.Clone();

            try
            {
                // As in PrintGridPreview, an empty CommandTarget receives the View of the bar's
                // grid and keeps it for later calls.
                if (item.CommandTarget == null)
                    item.CommandTarget = item.GetGridOfBar()?.View;
                TableView gridView = item.CommandTarget as TableView;
                PivotGridControl pivotGridControl = item.CommandTarget as PivotGridControl;
                if (gridView == null && pivotGridControl == null)
                    throw new ErrorDeProgramacionException("No se le seteó la TableView o la PivotGridControl en el CommandTarget al BarButtonItem 'ExportGrid'");

                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                // The desktop path is only written to the log. InitialDirectory is then replaced
                // by the Documents path string.
                dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                LogHelper.LogMessage("[Exportar a excel] Se esta intentando exportar a excel en el directorio: " + dlg.InitialDirectory);

                dlg.InitialDirectory = @"%USERPROFILE%\Documents";

                // Pivot grids skip the format question, so res stays Yes, which means XLSX.
                var res = MessageConfirmationResult.Yes;


                #region TableView
                if (gridView != null)
                {
                    // Yes picks XLSX and No picks CSV. Any other answer leaves without writing
                    // anything.
                    res = MessageHandler.ShowConfirmationMessageCancel(Application.Current.MainWindow, GridControl_ExportGridToExcel_TipoFormatoLabel,
                         null, GridControl_ExportGridToExcel_Excel07ButtonLabel, GridControl_ExportGridToExcel_CSVButtonLabel);
                    if (res == MessageConfirmationResult.Yes)
                        dlg.Filter = "Archivos Excel (*.xlsx)|*.xlsx";

                    else if (res == MessageConfirmationResult.No)
                    {
                        dlg.Filter = "Archivo separado por comas (*.txt,*.csv)|*.txt;*.csv";

                        MessageInputPopup popup = new MessageInputPopup(GridControl_ExportCSV_Separator_Title);
                        string fieldsSeparatorLabel = GridControl_ExportCSV_Separator_Label;
                        string decimalSeparatorLabel = GridControl_ExportCSV_NumberDecimalSeparator_Label;
                        string includeHeadersLabel = GridControl_ExportCSV_IncludeHeaders;
                        string quoteStringsLabel = GridControl_ExportCSV_QuoteStrings;

                        // Popup fields are keyed by their label strings, and the same strings are
                        // used to read the values back.
                        popup.AddTextField(fieldsSeparatorLabel, null, false, null, null, fieldSeparator);
                        popup.AddTextField(decimalSeparatorLabel, null, true, null, null, decimalSeparator);
                        popup.AddBoolField(quoteStringsLabel, null, quoteStrings);
                        popup.AddBoolField(includeHeadersLabel, null, includeHeaders);

                        if (popup.ShowWindowDialog() == true)
                        {
                            // Values are read only when the popup is confirmed. Cancelling it
                            // returns with nothing written.
                            fieldSeparator = (String)popup.GetFieldValue(fieldsSeparatorLabel);
                            decimalSeparator = (String)popup.GetFieldValue(decimalSeparatorLabel);
                            quoteStrings = (bool)popup.GetFieldValue(quoteStringsLabel);
                            includeHeaders = (bool)popup.GetFieldValue(includeHeadersLabel);

                            // Equal separators need an explicit confirmation. With a comma used
                            // for both, a value such as 1,5 would read back as two fields.
                            if (decimalSeparator == fieldSeparator)
                            {
                                if (!MessageHandler.ShowConfirmationMessage(Application.Current.MainWindow,
                                    "¿Desea utilizar el mismo separador de decimales y de campos?"))
                                    return;
                            }
                        }
                        else
                            return;                        
                    }
                    else
                        return;
                }
                else
                {
                    dlg.Filter = "Archivos Excel (*.xlsx)|*.xlsx";
                } 
                #endregion

                // RestoreDirectory puts the process's working directory back after the dialog
                // closes.
                dlg.RestoreDirectory = true;

                // Everything below runs only when a file name was chosen.
                if (dlg.ShowDialog() == true)
                {
                    Style editStyle = Application.Current.FindResource("CheckEditColumnPrintingStyle") as Style;
                    Style textEditStyle = Application.Current.FindResource("TextEditColumnPrintingStyle") as Style;

                    if (gridView != null)
                    {
                        #region ColumnsPrinting
                        // Print styles, editors and widths are set directly on the live columns
                        // before export and are not put back afterwards, so they remain on the
                        // grid.
                        foreach (GridColumn column in gridView.Grid.Columns)
                        {
                            if (!column.Visible)
                                continue;

                            bool isCheckerColumn = false;
                            bool isTextColumn = false;

                            // A column counts as boolean when it uses a CheckEditSettings editor
                            // or a Boolean unbound type. Otherwise the type is looked up in the
                            // data provider.
                            if (column.ActualEditSettings.GetType() == typeof(DevExpress.Xpf.Editors.Settings.CheckEditSettings) ||
                                column.UnboundType == UnboundColumnType.Boolean)
                            {
                                isCheckerColumn = true;
                            }
                            else
                            {
                                //esto es para cuando no esta bindeado a una columna tipada o es unbound...
                                PropertyInfo providerProperty = gridView.Grid.GetType().GetProperty("DataProvider", BindingFlags.Instance | BindingFlags.NonPublic);
                                // DataProvider is a non-public property read through reflection.
                                // If the property, the provider or the column info is missing, the
                                // column is simply not treated as boolean.
                                if (providerProperty != null)
                                {
                                    var dataProvider = providerProperty.GetValue(gridView.Grid, null) as DevExpress.Xpf.Data.GridDataProvider;

                                    if (dataProvider != null)
                                    {
                                        DataColumnInfo columnInfo = dataProvider.Columns[column.FieldName];

                                        if (columnInfo != null)
                                        {
                                            if (columnInfo.Type == typeof(bool))
                                                isCheckerColumn = true;
                                        }
                                    }
                                }
                            }

                            //para pintar la columna como texto, solo las columnas de texto unbound y los string deben ser tratados de manera especial
                            if (column.UnboundType == UnboundColumnType.String || column.UnboundType == UnboundColumnType.Object || (column.FieldType != null && column.FieldType == typeof(string)))
                            {
                                isTextColumn = true;
                            }

                            // Columns holding byte[] get an image editor and a width of 80, so
                            // their content is exported as pictures.
                            if (column.FieldType == typeof(byte[]))
                            {
                                column.EditSettings = new DevExpress.Xpf.Editors.Settings.ImageEditSettings();
                                column.Width = 80d;
                            }

                            // The checker style only fills an empty PrintCellStyle, while text
                            // columns always have theirs replaced.
                            if (isCheckerColumn && column.PrintCellStyle == null)
                            {
                                column.PrintCellStyle = editStyle;
                            }

                            if (isTextColumn)
                            {
                                // A CSV export with quoted strings uses the text print style.
                                // Every other case clears the print style of text columns.
                                if (res == MessageConfirmationResult.No)
                                {
                                    column.PrintCellStyle = quoteStrings ? textEditStyle : null;
                                }
                                else
                                {
                                    column.PrintCellStyle = null;
                                }
                            }
                        }
                        #endregion

                        // Shows the wait cursor over the grid view while the export runs.
                        using (new WaitCursorHelper(
                            (FrameworkElement)gridView))
                        {
                            if (res == MessageConfirmationResult.Yes)
                            {
                                // PrintAutoWidth is turned off so the columns keep their own
                                // widths in the sheet.
                                gridView.PrintAutoWidth = false;

                                PrintableControlLink link = new PrintableControlLink(gridView);
                                link.PaperKind = PaperKind.A4;
                                link.Margins = new Margins(20, 20, 20, 20);

                                // Passing false builds every page synchronously, so the document
                                // is complete when ExportToXlsx runs.
                                link.CreateDocument(false);
                                link.ExportToXlsx(dlg.FileName, new DevExpress.XtraPrinting.XlsxExportOptions { RasterizeImages = false });
                            }
                            else if (res == MessageConfirmationResult.No)
                            {
                                // A null separator from the popup is replaced by visString, which
                                // is removed from the file afterwards.
                                if (fieldSeparator == null)
                                    fieldSeparator = visString;

                                DevExpress.XtraPrinting.CsvExportOptionsEx options = new DevExpress.XtraPrinting.CsvExportOptionsEx();

                                options.Separator = fieldSeparator;
                                // Strings are not quoted just because they contain the separator.
                                // The WYSIWYG export type is chosen only when quoteStrings is set.
                                options.QuoteStringsWithSeparators = false;
                                if (quoteStrings)
                                {
                                    options.ExportType = DevExpress.Export.ExportType.WYSIWYG;
                                }
                                // Numbers follow the thread culture. With "," as the decimal
                                // separator and no group separator, 1234.5 is written as 1234,5,
                                // not 1.234,5.
                                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                                Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = "";

                                // PrintColumnHeaders stays set on the view after the export.
                                gridView.PrintColumnHeaders = includeHeaders;
                                gridView.ExportToCsv(dlg.FileName, options);
                            }
                        }
                    }

                    if (pivotGridControl != null)
                    {
                        using (new WaitCursorHelper(
                            gridView))
                        {
                            // Filter fields that are not in use are left out before the pivot is
                            // exported to XLSX.
                            pivotGridControl.PrintUnusedFilterFields = false;

                            PrintableControlLink link = new PrintableControlLink(pivotGridControl);
                            link.PaperKind = PaperKind.A4;
                            link.Margins = new Margins(20, 20, 20, 20);

                            link.CreateDocument(false);
                            link.ExportToXlsx(dlg.FileName);
                        }
                    }

                    try
                    {
                        // Once the file exists, any visString text is stripped from it, and the
                        // file is then opened with its associated program. Failures in this step,
                        // such as a missing file association, are ignored.
                        if (fieldSeparator.Equals(visString))
                        {
                            string fileContent = File.ReadAllText(dlg.FileName);
                            fileContent = fileContent.Replace(visString, "");
                            File.WriteAllText(dlg.FileName, fileContent);
                        }
                        Process.Start(dlg.FileName);
                    }
                    catch
                    { }
                }
            }
            catch (Exception rex)
            {
                // Messages mentioning another process, which means the file is open elsewhere,
                // become a BusinessException of type Error. Everything else is rethrown.
                if (rex.Message.Contains("otro proceso") || rex.Message.Contains("other process"))
                    throw new BusinessException(rex.Message, ExceptionType.Error);
                else
                    throw rex;
            }
            finally
            {
                // Runs on every exit, including the early returns from the dialogs, so the thread
                // culture never keeps the CSV number settings.
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }
        #endregion

        #region DataAccess

        /// <summary>
        /// Returns data row handles in visible order, including rows hidden inside collapsed
        /// groups. Example: an expanded group A with rows 0 and 1 and a collapsed group B with rows
        /// 2 and 3 give 0, 1, 2, 3. A's rows are visible themselves, while B's come from
        /// GetDataRowHandlesInGroup.
        /// </summary>
        public static List<int> GetDataRowHandles(this GridControl grid)
        {
            List<int> res = new List<int>();

            for (int i = 0; i < grid.VisibleRowCount; i++)
            {
                int rowHandle = grid.GetRowHandleByVisibleIndex(i);
                // Expanded group rows add nothing here, because their children appear at later
                // visible indices and are collected there.
                if (grid.IsGroupRowHandle(rowHandle))
                {
                    //if expanded row is a data row so we can just continue as usual
                    if (!grid.IsGroupRowExpanded(rowHandle))
                    {
                        res.AddRange(GetDataRowHandlesInGroup(grid, rowHandle));
                    }
                }
                else
                    res.Add(rowHandle);
            }

            return res;
        }

        /// <summary>
        /// Recurses through nested groups and collects child data handles in child order, whether
        /// the inner groups are expanded or not.
        /// </summary>
        private static List<int> GetDataRowHandlesInGroup(this GridControl grid, int groupRowHandle)
        {
            List<int> res = new List<int>();

            for (int i = 0; i < grid.GetChildRowCount(groupRowHandle); i++)
            {
                int rowHandle = grid.GetChildRowHandle(groupRowHandle, i);
                if (grid.IsGroupRowHandle(rowHandle))
                {
                    res.AddRange(GetDataRowHandlesInGroup(grid, rowHandle));
                }
                else
                    res.Add(rowHandle);
            }

            return res;
        }

        /// <summary>
        /// Uses a direct cast, so a row that is not a T throws InvalidCastException, and so does a
        /// null row when T is a value type.
        /// </summary>
        public static List<T> GetVisibleRows<T>(this GridControl grid)
        {
            List<T> res = new List<T>();

            var datasRowHandles = GridControlHelper.GetDataRowHandles(grid);

            foreach (var rowHandle in datasRowHandles)
            {
                T item = (T)grid.GetRow(rowHandle);
                res.Add(item);
            }

            return res;
        }

        #endregion

        #region UNBOUNDADD

        /// <summary>
        /// Here CommandTarget receives the GridControl itself, not its View as in the print and
        /// export commands. A TableView target therefore fails both casts and throws.
        /// </summary>
        public static void AddUnboundColumn(this BarItem item)
        {
            if (item.CommandTarget == null)
                item.CommandTarget = item.GetGridOfBar();
            GridControl gridControl = item.CommandTarget as GridControl;
            PivotGridControl pivotGridControl = item.CommandTarget as PivotGridControl;
            if (gridControl == null && pivotGridControl == null)
                throw new ErrorDeProgramacionException("No se le seteó la TableView o la PivotGridControl en el CommandTarget al BarButtonItem 'ExportGrid'");

            // With n as the highest existing suffix, the new column gets n + 1 in both its
            // FieldName and its default header.
            var maxUnboundColumn = gridControl != null ? gridControl.GetMaxUnboundColumnFieldName() : pivotGridControl.GetMaxUnboundColumnFieldName();

            var columnHeader = StringUtils.FormatString(GridControl_AddUnbountColumn_ColumnHeader, maxUnboundColumn + 1);
            var columnHeaderPorDefecto = columnHeader;

            var columnHeaderLabel = GridControl_AddUnbountColumn_ColumnHeaderLabel;
            var columnDataTypeLabel = GridControl_AddUnbountColumn_ColumnDataTypeLabel;

            MessageInputPopup popup = new MessageInputPopup(GridControl_AddUnbountColumn_Title);
            // The header field is required and prefilled with the default header.
            popup.AddTextField(columnHeaderLabel, null, true, null, null, columnHeader);
            // Pivot grids get FieldUnboundColumnType choices and table grids get UnboundColumnType
            // choices, both without Bound and Object.
            popup.AddComboField(columnDataTypeLabel, null, true,
                gridControl == null ? GetFieldUnboundColumnTypes() : (IList)GetUnboundColumnTypes());

            if (popup.ShowWindowDialog() == true)
            {
                columnHeader = StringUtils.ToStringOrEmpty(popup.GetFieldValue(columnHeaderLabel));
                // A blank header falls back to the default one built from the next suffix.
                if (columnHeader.IsNullOrWhiteSpace())
                    columnHeader = columnHeaderPorDefecto;

                if (gridControl != null)
                {
                    // The shared Tag and FieldName prefix mark the column as manually added, which
                    // the suffix count and RemoveAllManualAddColumns rely on. Editing is off, and
                    // the expression editor opens right after the column is added, so the user
                    // writes its formula.
                    GridColumn newIndicadorColumn = new GridColumn()
                    {
                        Header = columnHeader,
                        FieldName = "MANUAL_ADD_UNBOUND" + (maxUnboundColumn + 1),
                        Tag = "MANUAL_ADD_UNBOUND",
                        AllowUnboundExpressionEditor = true,
                        AllowEditing = DefaultBoolean.False,
                        UnboundType = (UnboundColumnType)popup.GetFieldValue(columnDataTypeLabel)
                    };

                    gridControl.Columns.Add(newIndicadorColumn);
                    gridControl.View.ShowUnboundExpressionEditor(newIndicadorColumn);
                }

                if (pivotGridControl != null)
                {
                    // The new pivot field goes to the filter area, and its expression is evaluated
                    // at the data source level.
                    PivotGridField newIndicadorColumn = new PivotGridField()
                    {
                        Caption = columnHeader,
                        FieldName = "MANUAL_ADD_UNBOUND" + (maxUnboundColumn + 1),
                        Tag = "MANUAL_ADD_UNBOUND",
                        AllowUnboundExpressionEditor = true,
                        Area = FieldArea.FilterArea,
                        UnboundType = (FieldUnboundColumnType)popup.GetFieldValue(columnDataTypeLabel),
                        UnboundExpressionMode = FieldUnboundExpressionMode.DataSource
                    };

                    pivotGridControl.Fields.Add(newIndicadorColumn);
                    pivotGridControl.ShowUnboundExpressionEditor(newIndicadorColumn);
                }
            }
        }

        /// <summary>
        /// Holds the overlay element shown by SetLoading. A non-null value means an overlay is
        /// currently shown.
        /// </summary>
        public static readonly DependencyProperty LoadingAnimationProperty =
          DependencyProperty.RegisterAttached("LoadingAnimation",
          typeof(object),
          typeof(GridControlHelper));

        /// <summary>
        /// Attached to a TableView. Switching it to true adds a show/hide total summary item to the
        /// column menu, and switching it to false removes it.
        /// </summary>
        public static readonly DependencyProperty AddShowTotalSummaryPanelProperty =
          DependencyProperty.RegisterAttached("AddShowTotalSummaryPanel",
          typeof(bool),
          typeof(GridControlHelper),
          new FrameworkPropertyMetadata(OnAddShowTotalSummaryPanelChanged));

        private static int GetMaxUnboundColumnFieldName(this GridControl grid)
        {
            // Only columns whose Tag is the string "MANUAL_ADD_UNBOUND" and whose FieldName
            // contains it are counted. Their suffix is parsed with Int16.Parse, which throws for
            // text that is not a number or is outside Int16 range. Example: MANUAL_ADD_UNBOUND2
            // and MANUAL_ADD_UNBOUND5 give 5, and no such columns give 0.
            var res = grid.Columns.Where(x => x.Tag != null && "MANUAL_ADD_UNBOUND".Equals(x.Tag) && x.FieldName.Contains("MANUAL_ADD_UNBOUND")).Select(x => Int16.Parse(x.FieldName.Replace("MANUAL_ADD_UNBOUND", "")));
            var max = res.OrderByDescending(x => x).FirstOrDefault();

            return max;
        }

        private static int GetMaxUnboundColumnFieldName(this PivotGridControl grid)
        {
            // Same suffix count over the pivot fields, with the same parsing rule and 0 when none
            // match.
            var res = grid.Fields.Where(x => x.Tag != null && "MANUAL_ADD_UNBOUND".Equals(x.Tag) && x.FieldName.Contains("MANUAL_ADD_UNBOUND")).Select(x => Int16.Parse(x.FieldName.Replace("MANUAL_ADD_UNBOUND", "")));
            var max = res.OrderByDescending(x => x).FirstOrDefault();

            return max;
        }

        /// <summary>
        /// this solves the bug where if i delete a column called MANUAL_ADD_UNBOUND6, save the grid and then add a new column, the new column gets the weird name of MANUAL_ADD_UNBOUND6 that is held up in serialization
        /// </summary>
        public static void FixUnboundColumnFieldNames(this GridControl grid)
        {
            //buscar duplicados y arreglarlos:
            var unbounds = grid.Columns.Where(x => x.Tag != null && "MANUAL_ADD_UNBOUND".Equals(x.Tag));
            // The first column of each FieldName group keeps its name, and each later duplicate is
            // renamed to max + 1, recomputed for each rename. Example: two MANUAL_ADD_UNBOUND6
            // columns and one MANUAL_ADD_UNBOUND3 turn the second 6 into 7. GroupBy reads all
            // columns before the first rename, so renaming does not change the grouping.
            var duplicates = unbounds.GroupBy(x => x.FieldName).SelectMany(grp => grp.Skip(1));
            foreach (var item in duplicates)
            {
                item.FieldName = "MANUAL_ADD_UNBOUND" + (grid.GetMaxUnboundColumnFieldName() + 1);
            }
        }

        public static void RemoveAllManualAddColumns(this GridControl grid)
        {
            // ToList takes a snapshot, so columns are removed from a copy of the query result
            // rather than while Columns itself is being enumerated.
            foreach (var column in grid.Columns.Where(x => x.Tag != null && "MANUAL_ADD_UNBOUND".Equals(x.Tag)).ToList())
                grid.Columns.Remove(column);
        }

        public static void RemoveAllColumns(this GridControl grid)
        {
            // The copy lets every column be removed without changing the collection being
            // iterated.
            var columns = grid.Columns.ToList();
            foreach (var column in columns)
                grid.Columns.Remove(column);
        }

       

        /// <summary>
        /// Values for the table grid's type combo, with Bound and Object left out.
        /// </summary>
        private static List<UnboundColumnType> GetUnboundColumnTypes()
        {
            var res = new List<UnboundColumnType>();

            foreach (var item in Enum.GetValues(typeof(UnboundColumnType)))
            {
                if ((UnboundColumnType)item != UnboundColumnType.Bound &&
                    (UnboundColumnType)item != UnboundColumnType.Object)
                    res.Add((UnboundColumnType)item);
            }

            return res;
        }

        public static List<FieldUnboundColumnType> GetFieldUnboundColumnTypes()
        {
            var res = new List<FieldUnboundColumnType>();

            foreach (var item in Enum.GetValues(typeof(FieldUnboundColumnType)))
            {
                if ((FieldUnboundColumnType)item != FieldUnboundColumnType.Bound &&
                    (FieldUnboundColumnType)item != FieldUnboundColumnType.Object)
                    res.Add((FieldUnboundColumnType)item);
            }

            return res;
        }
        #endregion

        #region LAYOUT
        /// <summary>
        /// Null arguments and a missing SerializationID throw to the caller. Errors during
        /// serialization or storage are only logged.
        /// </summary>
        public static void SaveLayout(this GridControl grid, EntityID<Usuario> userID)
        {
            if (userID == null)
                throw new ArgumentNullException("userID");

            if (grid == null)
                throw new ArgumentNullException("grid");

            // The SerializationID forms the per-user storage key "GridcontrolLayout_" + id, so two
            // grids sharing an ID overwrite each other's layout.
            var idStr = DevExpress.Xpf.Core.Serialization.DXSerializer.GetSerializationID(grid);

            if (String.IsNullOrWhiteSpace(idStr))
                throw new ErrorDeProgramacionException("Todos los GridControls deben tener un SerializationID para poder hacer el save/restore layout");

            try
            {
                if (idStr.Contains(GridControlHelper.DO_NOT_SAVE_GRID_LAYOUT))
                    return;

                // Column_AllowProperty is attached only around SaveLayoutToStream, so its filter
                // applies to this save alone.
                grid.AddHandler(DevExpress.Xpf.Core.Serialization.DXSerializer.AllowPropertyEvent, new DevExpress.Xpf.Core.Serialization.AllowPropertyEventHandler(Column_AllowProperty));

                // Unnamed columns are named first, so their settings are written under names the
                // restore can match.
                SetAutoColumNames(grid);

                MemoryStream gridLayoutStream = new MemoryStream();
                grid.SaveLayoutToStream(gridLayoutStream);
                // The stream is rewound after writing, because ReadToEnd would otherwise start at
                // the end and return an empty string.
                gridLayoutStream.Position = 0;

                StreamReader stream = new StreamReader(gridLayoutStream);
                string layoutStr = stream.ReadToEnd();

                grid.RemoveHandler(DevExpress.Xpf.Core.Serialization.DXSerializer.AllowPropertyEvent, new DevExpress.Xpf.Core.Serialization.AllowPropertyEventHandler(Column_AllowProperty));

                PropertiesManager.SaveUserProperty(
                    "GridcontrolLayout_" + idStr,
                    layoutStr,
                    userID.ID);
            }
            catch (Exception ex)
            {
                Utils.LogHelper.LogUnhandledException(ex, null);
            }
        }

        /// <summary>
        /// Mirrors SaveLayout with the same checks and key. Nothing happens when no layout is
        /// stored for this user and ID.
        /// </summary>
        public static void RestoreLayout(this GridControl grid, EntityID<Usuario> userID)
        {
            if (userID == null)
                throw new ArgumentNullException("userID");

            if (grid == null)
                throw new ArgumentNullException("grid");

            var idStr = DevExpress.Xpf.Core.Serialization.DXSerializer.GetSerializationID(grid);
            if (String.IsNullOrWhiteSpace(idStr))
                throw new ErrorDeProgramacionException("Todos los GridControls deben tener un SerializationID para poder hacer el save/restore layout");

            try
            {
                if (idStr.Contains(GridControlHelper.DO_NOT_SAVE_GRID_LAYOUT))
                    return;

                if (PropertiesManager.ExistsUserProperty("GridcontrolLayout_" + idStr, userID.ID))
                {
                    grid.AddHandler(DevExpress.Xpf.Core.Serialization.DXSerializer.AllowPropertyEvent, new DevExpress.Xpf.Core.Serialization.AllowPropertyEventHandler(Column_AllowProperty));

                    // Uses the same auto naming as the save, so columns receive the names they had
                    // when the layout was written, as long as the same columns and field names
                    // come in the same order.
                    SetAutoColumNames(grid);

                    string val = PropertiesManager.GetUserProperty(
                        "GridcontrolLayout_" + idStr,
                        userID.ID);

                    // The stored string is turned back into UTF-8 bytes for the layout stream.
                    MemoryStream gridLayoutStream = new MemoryStream(Encoding.UTF8.GetBytes(val));
                    gridLayoutStream.Position = 0;

                    grid.RestoreLayoutFromStream(gridLayoutStream);

                    grid.RemoveHandler(DevExpress.Xpf.Core.Serialization.DXSerializer.AllowPropertyEvent, new DevExpress.Xpf.Core.Serialization.AllowPropertyEventHandler(Column_AllowProperty));
                }
            }
            catch (Exception ex)
            {
                Utils.LogHelper.LogUnhandledException(ex, null);
            }
        }

        /// <summary>
        /// Las columnas que no tienen nombre, no se grababan sus anchos y así.
        /// Ahora hay que crearles un nombre automáticamente.
        /// </summary>
        public static void SetAutoColumNames(this GridControl grid)
        {
            // Each unnamed column gets "AutoName_" plus its FieldName passed through
            // QuitSpaces_Dots_Dash, with commas removed and the result trimmed.
            foreach (GridColumn column in grid.Columns)
            {
                if (String.IsNullOrEmpty(column.Name))
                {
                    var name = "AutoName_" + StringUtils.QuitSpaces_Dots_Dash(column.FieldName).Replace(",","").Trim();
                    if (grid.Columns.Count(x => x.Name != null && x.Name == name) < 1)
                        column.Name = name;
                    else
                    {
                        //si se repite hay que buscar uno al cual le falta un numero
                        int counter = 1;
                        // When the name is taken, the lowest counter from 1 that is not in use is
                        // appended. Example: with AutoName_Total and AutoName_Total1 taken, the
                        // column gets AutoName_Total2. Names assigned earlier in this loop count
                        // too, so two columns on one FieldName become AutoName_X and AutoName_X1.
                        while (grid.Columns.Count(x => x.Name != null && x.Name == name + counter) > 0)
                        {
                            counter++;
                        }
                        column.Name = name + counter;
                    }
                }
            }
        }

        /// <summary>
        /// Las columnas que no tienen nombre, no se grababan sus anchos y así.
        /// Ahora hay que crearles un nombre automáticamente.
        /// </summary>
        public static void SetAutoFieldNames(this PivotGridControl grid)
        {
            // BeginUpdate and EndUpdate are called only when the grid was not already locked, so
            // an update batch opened by the caller is not ended early.
            var wasLocked = grid.IsUpdateLocked;

            try
            {
                if (!wasLocked)
                    grid.BeginUpdate();

                foreach (var field in grid.Fields.OfType<PivotGridField>())
                {
                    if (String.IsNullOrEmpty(field.Name))
                    {
                        // Same naming rule as for columns, but without the final Trim.
                        var name = "AutoName_" + StringUtils.QuitSpaces_Dots_Dash(field.FieldName).Replace(",", "");
                        if (grid.Fields.OfType<PivotGridField>().Count(x => x.Name != null && x.Name == name) < 1)
                            field.Name = name;
                        else
                        {
                            //si se repite hay que buscar uno al cual le falta un numero
                            int counter = 1;
                            while (grid.Fields.OfType<PivotGridField>().Count(x => x.Name != null && x.Name == name + counter) > 0)
                            {
                                counter++;
                            }
                            field.Name = name + counter;
                        }
                    }
                }
            }
            finally
            {
                if (!wasLocked)
                    grid.EndUpdate();
            }
        }

        /// <summary>
        /// Serialization filter: it refuses the filter string and criteria, column position,
        /// visibility, fixed state, sort index, mode and order, unbound expression and unbound
        /// type. Other dependency properties are allowed, and entries without one are refused.
        /// Saved layouts therefore keep settings such as widths but do not carry filters, sorting,
        /// position, visibility or manual formulas.
        /// </summary>
        private static void Column_AllowProperty(object sender, DevExpress.Xpf.Core.Serialization.AllowPropertyEventArgs e)
        {
            if (e.DependencyProperty != null)
            {
                if (e.DependencyProperty == DataControlBase.FilterStringProperty ||
                    e.DependencyProperty == DataControlBase.FilterCriteriaProperty ||
                    e.DependencyProperty == BaseColumn.ColumnPositionProperty ||
                    e.DependencyProperty == BaseColumn.VisibleProperty ||
                    e.DependencyProperty == BaseColumn.FixedProperty ||
                    e.DependencyProperty == ColumnBase.SortIndexProperty ||
                    e.DependencyProperty == ColumnBase.SortModeProperty ||
                    e.DependencyProperty == ColumnBase.SortOrderProperty ||  
                    e.DependencyProperty == ColumnBase.UnboundExpressionProperty ||
                    e.DependencyProperty == ColumnBase.UnboundTypeProperty)
                {
                    e.Allow = false;
                }
                else
                {
                    e.Allow = true;
                }
            }
            else
            {
                e.Allow = false;
            }
        }
        #endregion

        #region LOADING ANIMATION
        public static object GetLoadingAnimation(DependencyObject element)
        {
            return (object)element.GetValue(LoadingAnimationProperty);
        }

        public static void SetLoadingAnimation(DependencyObject element, object value)
        {
            element.SetValue(LoadingAnimationProperty, value);
        }

        /// <summary>
        /// With true, an overlay is created only if none is shown. With false, it is removed only
        /// if one exists, so repeated calls are harmless.
        /// </summary>
        public static void SetLoading(this GridControl grid, bool loading, System.Windows.Controls.Grid gridContainer)
        {
            var currentAnimation = GetLoadingAnimation(grid);

            if (loading)
            {
                if (currentAnimation == null)
                {
                    // The overlay is a semi-transparent grey border with a centred text block on a
                    // mostly opaque white background.
                    var element = new Border()
                    {
                        Background = new SolidColorBrush(Color.FromArgb(0xA2, 211, 211, 211)),
                        Padding = new Thickness(5),
                        Child = new TextBlock()
                        {
                            Text = "   Cargando...   ",
                            FontSize = 18,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Center,
                            Background = new SolidColorBrush(Color.FromArgb(211, 255, 255, 255)),
                            Margin = new Thickness(10),
                        }
                    };
                    // The overlay is stored on the grid before it is added, so a second true call
                    // sees it and adds nothing.
                    grid.SetValue(LoadingAnimationProperty, element);

                    // Without a container, the overlay goes into the ancestor Grid found by
                    // FindAncestor.
                    if (gridContainer == null)
                        gridContainer = grid.FindAncestor<System.Windows.Controls.Grid>();
                    var p = grid.TransformToVisual(gridContainer).Transform(new Point());
                    // The overlay is added as a plain child, with no row, column or span set.
                    gridContainer.Children.Add(element);
                }
            }
            else
            {
                if (currentAnimation != null)
                {
                    grid.SetValue(LoadingAnimationProperty, null);
                    if (gridContainer == null)
                        gridContainer = grid.FindAncestor<System.Windows.Controls.Grid>();
                    // Removal looks up the container the same way, so a container passed to the
                    // true call must also be passed to the false call.
                    gridContainer.Children.Remove(currentAnimation as Border);
                }
            }
        }

        /// <summary>
        /// Shows the overlay and queues searchDelegate at Background priority, so the dispatcher
        /// can render the overlay before the search occupies the UI thread. The finally block
        /// clears the overlay and disposes the wait cursor even when the search throws. That
        /// exception surfaces in the dispatcher callback, not in HandleSearch.
        /// </summary>
        public static void HandleSearch(this GridControl grid, WaitCursorHelper waitCursor, HandleSearchEventHandler searchDelegate, System.Windows.Controls.Grid gridContainer = null)
        {
            grid.SetLoading(true, gridContainer);

            // SuspendDispose is paired with UnSuspendDispose and then Dispose in the queued
            // finally block.
            if (waitCursor != null)
                waitCursor.SuspendDispose();

            grid.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    searchDelegate.Invoke(waitCursor);
                }
                finally
                {
                    grid.SetLoading(false, gridContainer);

                    if (waitCursor != null)
                    {
                        waitCursor.UnSuspendDispose();
                        waitCursor.Dispose();
                    }
                }
            }));
        }
        #endregion

        public static bool GetAddShowTotalSummaryPanel(DependencyObject element)
        {
            return (bool)element.GetValue(AddShowTotalSummaryPanelProperty);
        }

        public static void SetAddShowTotalSummaryPanel(DependencyObject element, bool value)
        {
            element.SetValue(AddShowTotalSummaryPanelProperty, value);
        }

        /// <summary>
        /// A target that is not a TableView throws here, and unlike the EnterMoveNextRow callback,
        /// the exception is not caught. The callback only fires on a real change, so setting true
        /// twice in a row adds a single item.
        /// </summary>
        public static void OnAddShowTotalSummaryPanelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TableView view = obj as TableView;
            if (view == null)
                throw new ErrorDeProgramacionException("AddShowTotalSummaryPanelProperty es aplicable solo a TableView");

            if ((bool)args.NewValue)
            {
                // The item's text names the action a click performs, so it offers "show" while the
                // summary panel is hidden.
                var totalSummaryPanel = new BarButtonItem()
                {
                    Name = "ShowTotalSummary",
                    Content = !view.ShowTotalSummary ? Grid_ColumnMenu_ShowTotalSummaryPanel : Grid_ColumnMenu_HideTotalSummaryPanel
                };
                // Index 6 sets where the item appears in the column menu.
                BarItemLinkActionBase.SetItemLinkIndex(totalSummaryPanel, 6);

                totalSummaryPanel.ItemClick += (sender, e) =>
                {
                    try
                    {
                        // Toggles the panel, then relabels the item from the old value. Example: a
                        // shown panel (res true) becomes hidden, and the label switches to the
                        // "show" text.
                        var res = view.ShowTotalSummary;
                        view.ShowTotalSummary = !res;

                        (sender as BarItem).Content = res ? Grid_ColumnMenu_ShowTotalSummaryPanel : Grid_ColumnMenu_HideTotalSummaryPanel;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                };

                view.ColumnMenuCustomizations.Add(totalSummaryPanel);
            }
            else
            {
                // Removes only the first item named "ShowTotalSummary".
                var totalSummaryPanel = view.ColumnMenuCustomizations.Where(x => x is BarItem && (x as BarItem).Name == "ShowTotalSummary").FirstOrDefault();
                if (totalSummaryPanel != null)
                    view.ColumnMenuCustomizations.Remove(totalSummaryPanel);
            }
        }

        /// <summary>
        /// Data context for the report header template. PrintGridPreview fills it and appends the
        /// filter text to Tag when Tag is not null.
        /// </summary>
        public class PrintReporteHeaderContent
        {
            public string Title { get; set; }

            public string Sucursal { get; set; }

            public string User { get; set; }

            public string Tag { get; set; }

            public string AdditionalInfo { get; set; }
        }
    }
}
