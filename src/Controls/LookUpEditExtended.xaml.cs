/*
 * Extends the DevExpress lookup editor so its dropdown grid takes its columns and display flags
 * from this control. When the popup's grid first initializes, its table view is configured and the
 * columns are added. Auto-search text that arrives before then is queued and replayed once the
 * grid loads. Searching either sets the view's search string or focuses the first row whose cell
 * starts with the text. The grouped column is hidden when its values collapse to one.
 */
namespace MileLio.Commons.UI.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Grid.LookUp;
    using MileLio.Commons.Exceptions;
    using MileLio.Commons.UI.Util;
    using MileLio.Commons.Utils;

    public partial class LookUpEditExtended : LookUpEdit
    {
        /// <summary>
        /// Makes best-fit and the group check run only on the first popup opening.
        /// </summary>
        private bool BestFitExecuted = false;
        /// <summary>
        /// Null until the popup's grid first initializes; OnAutoSearchTextChanged defers its search
        /// while it is null.
        /// </summary>
        private GridControl TemplateGrid;
        /// <summary>
        /// The last Columns entry with a GroupIndex of zero or more, since each such column
        /// overwrites the previous one.
        /// </summary>
        private GridColumn GroupedColumn;

        /// <summary>
        /// Read only when the grid initializes, so columns added afterwards never reach the grid.
        /// </summary>
        public LookUpColumnCollection Columns { get; set; }
        public bool AutoWidthcolumns { get; set; }
        public bool ShowHorizontalLines { get; set; }
        public bool ShowVerticalLines { get; set; }
        /// <summary>
        /// Headers show only when Columns has more entries than this; with the default 3, four
        /// columns show headers and three do not.
        /// </summary>
        public int ShowHeadersWithMoreThanColumns { get; set; }
        public bool CanSelectGroups { get; set; }
        public bool HideGroupedColumnWhenOnly1Value { get; set; }

        public bool IsPopupOpen => base.IsPopupOpen || (Popup != null && Popup.IsOpen);

        /// <summary>
        /// Holds searches deferred until the grid exists; it is fired once on the grid's Loaded
        /// event and then cleared.
        /// </summary>
        private event EventHandler GridLoaded;

        public LookUpEditExtended() : base()
        {
            HideGroupedColumnWhenOnly1Value = true;
            AutoWidthcolumns = true;
            ShowHorizontalLines = false;
            ShowVerticalLines = false;
            ShowHeadersWithMoreThanColumns = 3;
            Columns = new LookUpColumnCollection();
            InitializeComponent();
        }

        private void PART_GridControl_Initialized(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            try
            {
                // Only the first grid is configured, so the same columns are never added twice.
                if (TemplateGrid != null)
                {
                    return;
                }

                TemplateGrid = sender as GridControl;
                GridControlHelper.GetTableView(TemplateGrid).AutoWidth = AutoWidthcolumns;
                GridControlHelper.GetTableView(TemplateGrid).ShowColumnHeaders = Columns.Count > ShowHeadersWithMoreThanColumns;
                GridControlHelper.GetTableView(TemplateGrid).ShowHorizontalLines = ShowHorizontalLines;
                GridControlHelper.GetTableView(TemplateGrid).ShowVerticalLines = ShowVerticalLines;                

                AddColumnsToGrid();
                AddLoadedEventToGrid();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void AddLoadedEventToGrid()
        {
            if (GridLoaded != null)
            {
                // Clearing the event after firing keeps later Loaded raises from replaying old
                // searches.
                TemplateGrid.Loaded += (a, b) =>
                {
                    if (GridLoaded != null)
                        GridLoaded(TemplateGrid, new EventArgs());

                    GridLoaded = null;
                };
            }
        }

        private void AddColumnsToGrid()
        {
            // The first column gets SortIndex 0 unless another column already has a sort index.
            // With no columns, a single column bound to DisplayMember is added, and headers stay
            // hidden because Columns is still empty.
            if (Columns.Count > 0)
            {
                //Si no se ha seteado se setea el sortINdex = 0 a la 1ª columna
                if (Columns.Any() && !Columns.Where(x => x.SortIndex >= 0).Any())
                    Columns[0].SortIndex = 0;

                foreach (var column in Columns)
                {
                    if (column.GroupIndex >= 0)
                    {
                        GroupedColumn = column;
                    }
                    column.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                    TemplateGrid.Columns.Add(column);
                }
            }
            else
            {
                TemplateGrid.Columns.Add(new GridColumn() { FieldName = DisplayMember, SortIndex = 0 });
            }
        }

        protected override void OnAutoSearchTextChanged(string text)
        {
            if (TemplateGrid == null)
            {
                // Each early call adds its own closure, so every text typed before the grid exists
                // is replayed in order when the grid loads.
                GridLoaded += (a, b) =>
                {

                    SearchText(text);
                };
            }
            else
                SearchText(text);
        }

        private void SearchText(string text)
        {
            // Upper-casing both this text and each cell value makes the prefix match
            // case-insensitive; null becomes empty, which clears the search string.
            text = (text??"").ToUpper();

            // Blank text and the Contains filter both use the view's own search string; any other
            // filter condition uses the prefix scan below.
            if (StringUtils.IsNullOrWhiteSpace(text))
            {
                GridControlHelper.GetTableView(TemplateGrid).SearchString = text;
            }
            else if (FilterCondition.HasValue && FilterCondition.Value == DevExpress.Data.Filtering.FilterCondition.Contains)
                GridControlHelper.GetTableView(TemplateGrid).SearchString = text;                
            else
            {
                // Search first for exact coincidence
                foreach (GridColumn column in TemplateGrid.Columns)
                {                                  
                    // Columns form the outer loop: with text "AB", a row whose second column
                    // starts with "AB" is focused only if no row's first column does. The first
                    // hit ends the search, and no hit leaves focus unchanged.
                    foreach (var r in GridControlHelper.GetDataRowHandles(TemplateGrid))
                    {
                        string value = TemplateGrid.GetCellDisplayText(r, column);
                        if (value.ToUpper().StartsWith(text))
                        {
                            if (Debugger.IsAttached) Debug.WriteLine("\tFocusedRowHandle = " + r + " (old = " + TemplateGrid.View.FocusedRowHandle + ") + Text = " + text + " # Value = " + value);
                            UpdateTemplateGridFocusedRowHandle(r);
                            return;
                        }
                    }
                } 
            }
        }

        private void UpdateTemplateGridFocusedRowHandle(int row)
        {
            // Queued at Background priority, so the focus moves after pending higher-priority
            // dispatcher work rather than during the search.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                TemplateGrid.View.FocusedRowHandle = row;
            }));
        }

        protected override void OnItemsSourceChanged(object oldValue, object itemsSource)
        {
            base.OnItemsSourceChanged(oldValue, itemsSource);
            CheckGroupCount();
        }

        protected override void OnPopupOpened()
        {            
            base.OnPopupOpened();

            if (BestFitExecuted) return;
            BestFitExecuted = true;

            GridControlHelper.GetTableView(TemplateGrid).BestFitColumns();
            CheckGroupCount();
        }


        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // The wheel reaches the base editor only while keyboard focus is inside. Marking it
            // handled in every case stops handlers that skip handled events, such as an enclosing
            // scroll viewer, from acting on it.
            if (IsKeyboardFocusWithin)
                base.OnPreviewMouseWheel(e);

            // Quitar para que deje pasar el scroll del control
            e.Handled = true;
        }


        private void BtnLimiar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disabled or read-only editors ignore the clear button; otherwise the selection
                // is cleared and the popup is cancelled.
                if (!IsEnabled || IsReadOnly) return;

                SelectedIndex = -1;
                CancelPopup();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        // PREVIEW
        protected override void BeforePreviewKeyDown(KeyEventArgs e)
        {
            // With the popup open, Tab and Return commit the grid's focused row by its position in
            // ItemsSource. A row that isn't found gives -1, which clears the selection.
            if ((e.Key == Key.Tab || e.Key == Key.Return) && IsPopupOpen)
            {
                IList items = ItemsSource as IList;
                if (items != null)
                {
                    object row = TemplateGrid.GetFocusedRow();
                    int index = items.IndexOf(row);
                    SelectedIndex = index;
                }
            }
            
            // Return with the popup closed is swallowed; every other key reaches the base handler.
            if (e.Key == Key.Return && !IsPopupOpen)
            {
                e.Handled = true;
            }
            else
            {
                base.BeforePreviewKeyDown(e);               
            }
        }

        private void LookUpEdit_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// Counts the distinct non-blank display texts of the grouped column, using each item index
        /// as a row handle. One or none, e.g. "A", "A", "", removes grouping and hides the column;
        /// two or more restore one group level and show it. Does nothing without a grouped column,
        /// a grid or an IList source.
        /// </summary>
        private void CheckGroupCount()
        {
            if (HideGroupedColumnWhenOnly1Value)
            {
                if (GroupedColumn != null && TemplateGrid != null)
                {
                    IList items = ItemsSource as IList;
                    List<string> values = new List<string>();

                    if (items == null) return;

                    for (int row = 0; row < items.Count; row++)
                    {
                        string value = TemplateGrid.GetCellDisplayText(row, GroupedColumn);
                        if (!values.Contains(value) && !StringUtils.IsNullOrWhiteSpace(value)) values.Add(value);
                    }

                    if (values.Count <= 1)
                    {
                        TemplateGrid.GroupCount = 0;
                        GroupedColumn.Visible = GroupedColumn.ShowInColumnChooser = false;
                    }
                    else
                    {
                        TemplateGrid.GroupCount = 1;
                        GroupedColumn.Visible = GroupedColumn.ShowInColumnChooser = true;
                    }

                }
            }
        }

        private void LookUpEdit_ProcessNewValue(DependencyObject sender, ProcessNewValueEventArgs e)
        {
        }

        /// <summary>
        /// Commits the focused row, changing SelectedIndex only when it differs, then closes the
        /// popup. With CanSelectGroups false, the thrown exception is caught at once and passed to
        /// ExceptionHandler.
        /// </summary>
        private void BtnSelectGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CanSelectGroups)
                {
                    object row = TemplateGrid.GetFocusedRow();
                    int index = (ItemsSource as IList).IndexOf(row);
                    if (SelectedIndex != index)
                        SelectedIndex = index;
                    ClosePopup(PopupCloseMode.Normal);
                }
                else
                {
                    throw new ErrorDeProgramacionException("No debería aparecer el botón para seleccionar el Grupo si CanSelectGroups=false");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
    }
}
