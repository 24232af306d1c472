/*
 * A WPF control that pairs a filter area with DevExpress grids (a table grid and a card grid)
 * listing EntitySelectionData rows, plus an action bar, a row context menu and an optional footer
 * detail for the focused row. Its XAML elements are captured into fields by their Loaded or
 * Initialized handlers; the handlers set each element's visibility and enabled state from
 * BrowserController. BrowserController (IEntitySelectionWindow) does the filtering, selection
 * bookkeeping and entity actions. A search runs DoSearch, then GridControlHelper.HandleSearch,
 * then BrowserController.GetFilteredItems, then SetFilteredItems, which binds one new list to both
 * grids. Calls that need the grid before it exists (Opened, SetFilteredItems, DoSearch) queue
 * handlers on GridControlLoaded, which gridData_Loaded raises once the grid is configured. The
 * dependency properties carry the column, bar, menu and summary lists that a view fills before the
 * grid loads.
 */
using DevExpress.Data;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MileLio.Commons.UI.BaseWindows
{
    public partial class EntitySelection
    {
        /// <summary>
        /// List of GridColumn objects that gridData_Loaded adds to the grid in one pass on first
        /// load. Its change callback does nothing, so a list assigned after the grid has loaded
        /// never reaches the grid. The default is null; the Columns property creates an empty list
        /// on first read.
        /// </summary>
        public static readonly DependencyProperty GridColumnsProperty =
            DependencyProperty.Register(
            "GridColumns",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnGridColumnsChanged));


        public ArrayList GridColumns
        {
            get { return (ArrayList)GetValue(GridColumnsProperty); }
            set { SetValue(GridColumnsProperty, value); }
        }

        /// <summary>
        /// Registered with the same do-nothing change callback as GridColumns, so assigning it has
        /// no effect on any grid by itself.
        /// </summary>
        public static readonly DependencyProperty CardViewGridColumnsProperty =
            DependencyProperty.Register(
            "CardViewGridColumns",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnGridColumnsChanged));

        public ArrayList CardViewGridColumns
        {
            get { return (ArrayList)GetValue(CardViewGridColumnsProperty); }
            set { SetValue(CardViewGridColumnsProperty, value); }
        }

        private static void OnGridColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// View that CardViewGridData_Loaded assigns to the card grid the first time that grid
        /// loads, so it must be set before then to take effect.
        /// </summary>
        public static readonly DependencyProperty CardViewProperty = DependencyProperty.Register(
            "CardView",
            typeof(DataViewBase),
            typeof(EntitySelection));

        public DataViewBase CardView
        {
            get { return (DataViewBase)GetValue(CardViewProperty); }
            set { SetValue(CardViewProperty, value); }
        }

        public static readonly DependencyProperty HasCardViewProperty = DependencyProperty.Register(
          "HasCardView",
          typeof(bool),
          typeof(EntitySelection));

        public bool HasCardView
        {
            get { return (bool)GetValue(HasCardViewProperty); }
            set { SetValue(HasCardViewProperty, value); }
        }

        /// <summary>
        /// Holds the two view labels set in the constructor; OnViewSelected compares the chosen
        /// string against these same labels.
        /// </summary>
        public static readonly DependencyProperty ViewOptionsProperty = DependencyProperty.Register(
          "ViewOptions",
          typeof(List<string>),
          typeof(EntitySelection));

        public List<string> ViewOptions
        {
            get { return (List<string>)GetValue(ViewOptionsProperty); }
            set { SetValue(ViewOptionsProperty, value); }
        }

        /// <summary>
        /// Set only by OnViewSelected. Both this and IsSelectedViewCard start false, even though
        /// SelectedView starts as the table label.
        /// </summary>
        public static readonly DependencyProperty IsSelectedViewTableProperty = DependencyProperty.Register(
          "IsSelectedViewTable",
          typeof(bool),
            typeof(EntitySelection));

        public bool IsSelectedViewTable
        {
            get { return (bool)GetValue(IsSelectedViewTableProperty); }
            set { SetValue(IsSelectedViewTableProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedViewCardProperty = DependencyProperty.Register(
          "IsSelectedViewCard",
          typeof(bool),
          typeof(EntitySelection));

        public bool IsSelectedViewCard
        {
            get { return (bool)GetValue(IsSelectedViewCardProperty); }
            set { SetValue(IsSelectedViewCardProperty, value); }
        }

        /// <summary>
        /// CustomBarItem list that BarManager_Initialized reads once, when the bar manager
        /// initializes. Items added after that are not shown. The constructor sets an empty list,
        /// and BarItems appends to it.
        /// </summary>
        public static readonly DependencyProperty BarCustomizationsProperty =
            DependencyProperty.Register(
            "BarCustomizations",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnBarCustomizationsChanged));


        public ArrayList BarCustomizations
        {
            get { return (ArrayList)GetValue(BarCustomizationsProperty); }
            set { SetValue(BarCustomizationsProperty, value); }
        }

        private static void OnBarCustomizationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// CustomBarItem list added to the table view's row cell menu by
        /// LoadRowCellMenuCustomizations at grid load. A non-empty list also turns the row cell
        /// menu on, even when all four built-in menu items are hidden.
        /// </summary>
        public static readonly DependencyProperty RowCellMenuCustomizationsProperty =
            DependencyProperty.Register(
            "RowCellMenuCustomizations",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnRowCellMenuCustomizationsChanged));


        public ArrayList RowCellMenuCustomizations
        {
            get
            {
                return (ArrayList)GetValue(RowCellMenuCustomizationsProperty);
            }
            set
            {
                SetValue(RowCellMenuCustomizationsProperty, value);
            }
        }

        private static void OnRowCellMenuCustomizationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// GridSummaryItem objects appended after the grid's own first total summary item when the
        /// grid loads. That first item is the one whose ShowInColumn gridData_Loaded sets, so it is
        /// never one of these.
        /// </summary>
        public static readonly DependencyProperty TotalSummaryProperty =
            DependencyProperty.Register(
            "TotalSummary",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnTotalSummaryChanged));


        public ArrayList TotalSummary
        {
            get
            {
                return (ArrayList)GetValue(TotalSummaryProperty);
            }
            set
            {
                SetValue(TotalSummaryProperty, value);
            }
        }

        private static void OnTotalSummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// GridSummaryItem objects added to the grid's group summaries when the grid loads; null
        /// adds none.
        /// </summary>
        public static readonly DependencyProperty GroupSummaryProperty =
            DependencyProperty.Register(
            "GroupSummary",
            typeof(ArrayList),
            typeof(EntitySelection),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnGroupSummaryChanged));


        public ArrayList GroupSummary
        {
            get
            {
                return (ArrayList)GetValue(GroupSummaryProperty);
            }
            set
            {
                SetValue(GroupSummaryProperty, value);
            }
        }

        private static void OnGroupSummaryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// gridData_Loaded raises this with GridData as sender, only on the call that first sets
        /// GridData. Opened, SetFilteredItems and DoSearch also subscribe to it to defer work until
        /// the grid exists, and nothing here unsubscribes those handlers.
        /// </summary>
        public event EventHandler GridControlLoaded;
        /// <summary>
        /// Raised by Opened, either at once or, if the grid has not loaded yet, when
        /// GridControlLoaded fires.
        /// </summary>
        public event EventHandler SelectionOpened;
        /// <summary>
        /// Raised by Expander_Expanded and Expander_Collapsed with the matching ExpanderAction.
        /// </summary>
        public event EventHandler<FilterExpandedEventArgs> FilterExpandedChanged;
        /// <summary>
        /// Raised after each search binds its results; Result is the list GetFilteredItems
        /// returned, which may be null.
        /// </summary>
        public event EventHandler<EntitySelectionSearchExecutedArgs> SearchExecuted;

        /// <summary>
        /// Relays mouse presses from the card image (Image_MouseLeftButtonDown) to subscribers.
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> CardImage_MouseLeftButtonDown;

        /// <summary>
        /// Control references captured the first time their Loaded or Initialized handler runs, and
        /// null until then, so EnableControls and EnableSearchButtons check them before use. The
        /// b-prefixed items sit on the bar; the c-prefixed items run from the grid's cell menu and
        /// act on the row under that menu.
        /// </summary>
        private Button bSelect;
        private Button bSearch;
        private BarButtonItem bView;
        private BarButtonItem bEdit;
        private BarButtonItem bRemove;
        private BarButtonItem bNew;
        private BarButtonItem cNew;
        private BarButtonItem cView;
        private BarButtonItem cEdit;
        private BarButtonItem cRemove;
        private BarButtonItem bSelAll;
        private BarButtonItem bSelNone;
        private BarButtonItem bRefresh;
        /// <summary>
        /// The filter area expander, captured in Expander_Loaded; DoSearch, ExpandExpander and
        /// Expander_Loaded itself use it.
        /// </summary>
        private Expander Expander;
        /// <summary>
        /// FooterTemplateExpanderLastHeight is the height given to row 2 of the grid that contains
        /// the footer expander whenever that expander opens or initializes. It is saved from the
        /// row's actual height when the expander closes. Example: a row dragged to 230 and then
        /// collapsed reopens at 230.
        /// </summary>
        private Expander FooterTemplateExpander;
        private double FooterTemplateExpanderLastHeight = 160;

        /// <summary>
        /// Drives behaviour throughout. Multiple adds the ColSelect check column and counts checked
        /// rows; Single selects on double-click or Return; None opens view or edit on double-click.
        /// </summary>
        public MileLio.Commons.UI.Interfaces.SelectionType SelectionMode { get; set; }
        public DataTemplate DataRowTemplate { get; set; }

        public DataTemplate FooterDataRowTemplate { get; set; }

        /// <summary>
        /// Captured in TextBlock_Loaded. ScreenTitle keeps its text in m_StringTitle so a title set
        /// before load is copied in then.
        /// </summary>
        private TextBlock txtTitle { get; set; }

        public GridControl GridData { get; set; }
        public GridControl CardViewGridControl { get; set; }
        public IEntitySelectionWindow BrowserController { get; set; }

        /// <summary>
        /// Set by DoSearch when a collapse is requested before the filter expander exists;
        /// Expander_Loaded applies it once and resets it.
        /// </summary>
        private bool CollapseExpanderOnExpanderLoaded = false;

        public string _FooterDataRowHeader = "";

        private string m_StringTitle;

        /// <summary>
        /// The setter stores the value first, so a title set before TextBlock_Loaded is not lost.
        /// </summary>
        public string ScreenTitle
        {
            get
            {
                return m_StringTitle;
            }
            set
            {
                m_StringTitle = value;
                if (txtTitle != null)
                    txtTitle.Text = m_StringTitle;
            }
        }

        /// <summary>
        /// When true, gridData_Loaded starts a search as soon as the grid is set up.
        /// </summary>
        public bool FilterOnLoad { get; set; }

        /// <summary>
        /// When true, DoSearch collapses the filter expander, or defers the collapse to
        /// Expander_Loaded if the expander is not loaded yet.
        /// </summary>
        public bool CollapseExpanderAfterSearch { get; set; }

        /// <summary>
        /// Focused row of GridData. Reading it before gridData_Loaded sets GridData throws
        /// NullReferenceException.
        /// </summary>
        protected object CurrentItem
        {
            get
            {
                return GridData.GetFocusedRow();
            }
        }

        /// <summary>
        /// The title element, captured in TitleBorder_Loaded;
        /// BrowserController.SetTitleElementVisibility runs right after it is set.
        /// </summary>
        public FrameworkElement ContentTitle { get; private set; }

        /// <summary>
        /// Field name of the column that shows the grid's first total summary. When empty,
        /// gridData_Loaded uses the last visible column instead.
        /// </summary>
        public string TotalSummaryShowInColumn { get; set; }

        /// <summary>
        /// AutoExpandAllGroups and ShowGroupedColumns are copied onto the grid and its TableView
        /// once, at grid load.
        /// </summary>
        public bool AutoExpandAllGroups { get; set; }

        public bool ShowGroupedColumns { get; set; }

        private double _InitialFooterTemplateHeight = 160;
        /// <summary>
        /// btnSelect_Loaded shows the select button only when SelectionMode is not None and this is
        /// true, so it also governs Single mode. The constructor defaults it to true.
        /// </summary>
        public bool ShowSelectButtonIfModeMulti { get; set; }
        /// <summary>
        /// If the footer expander is not initialized yet, the header is parked in
        /// FooterTemplateExpanderHeaderToSetOninit, and RowDetailExpander_Initialized applies it if
        /// it is not blank.
        /// </summary>
        public string FooterDataRowHeader
        {
            get
            {
                return _FooterDataRowHeader;
            }
            set
            {
                _FooterDataRowHeader = value;
                if (FooterTemplateExpander != null)
                    FooterTemplateExpander.Header = value;
                else
                    FooterTemplateExpanderHeaderToSetOninit = value;
            }
        }

        /// <summary>
        /// Also resets the remembered height, so the next initialize or expand uses it. Example:
        /// setting 200 before load makes row 2 start 200 high.
        /// </summary>
        public double InitialFooterTemplateHeight
        {
            get
            {
                return _InitialFooterTemplateHeight;
            }
            set
            {
                _InitialFooterTemplateHeight = value;
                FooterTemplateExpanderLastHeight = value;
            }
        }

        /// <summary>
        /// When true, SetFilteredItems binds new rows but keeps the controller's selected items
        /// instead of clearing them.
        /// </summary>
        public bool ClearingSearchForClose
        {
            get;
            set;
        }

        public string SelectedView { get; set; }

        /// <summary>
        /// Sets defaults before InitializeComponent. Property values that a parent's XAML gives
        /// this control are applied after the constructor runs, so they override these.
        /// </summary>
        public EntitySelection()
        {
            SelectionMode = MileLio.Commons.UI.Interfaces.SelectionType.None;
            FilterOnLoad = false;
            ShowSelectButtonIfModeMulti = true;
            // Table label first, card label second; SelectedView starts on the table label.
            ViewOptions = new List<string>(){Properties.Labels.VistaTablas,
                                             Properties.Labels.VistaTarjetas};
            SelectedView = Properties.Labels.VistaTablas;
            // Empty lists, so that a view can add its items to them without declaring the list.
            BarCustomizations = new ArrayList();
            RowCellMenuCustomizations = new ArrayList();
            // Builds the element tree. The Loaded and Initialized handlers below that capture
            // controls run from here on, so the fields above are null until then.
            InitializeComponent();
        }

        /// <summary>
        /// The filter area; another name for Content.
        /// </summary>
        public object FilterContent
        {
            get { return Content; }
            set { Content = value; }
        }

        /// <summary>
        /// The grid's columns, as a list a view fills; the same list as GridColumns.
        /// </summary>
        public IList Columns
        {
            get
            {
                // Creates the list on first read, so a view can add columns without assigning
                // GridColumns.
                if (GridColumns == null)
                    GridColumns = new ArrayList();
                return GridColumns;
            }
        }

        /// <summary>
        /// Backing list for BarItems, created on first access together with its CollectionChanged
        /// handler.
        /// </summary>
        private ObservableCollection<BarItem> _barItems;

        /// <summary>
        /// Items a view adds to the bar, each shown in every application (as a CustomBarItem of
        /// BarCustomizations).
        /// </summary>
        public IList BarItems
        {
            get
            {
                if (_barItems == null)
                {
                    _barItems = new ObservableCollection<BarItem>();
                    // Only additions are mirrored: each new BarItem is wrapped in a CustomBarItem
                    // with only Item set. Removals and the old items of a replacement are never
                    // taken out of BarCustomizations.
                    _barItems.CollectionChanged += (a, b) =>
                    {
                        // NewItems is null for removals, moves and resets, which add nothing here.
                        if (b.NewItems == null)
                            return;
                        foreach (BarItem item in b.NewItems)
                            BarCustomizations.Add(new CustomBarItem() { Item = item });
                    };
                }
                return _barItems;
            }
        }

        /// <summary>
        /// The footer detail of the focused row; another name for FooterDataRowTemplate.
        /// </summary>
        public DataTemplate DetailTemplate
        {
            get { return FooterDataRowTemplate; }
            set { FooterDataRowTemplate = value; }
        }

        /// <summary>
        /// Runs DoSearch under a wait cursor and sends any exception to ExceptionHandler. Update
        /// also calls it with null arguments to reload everything.
        /// </summary>
        void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    DoSearch(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Focusing the bar manager takes focus from the filter editor, which commits its pending
        /// value to its binding before GetFilteredItems reads the filters. It does nothing before
        /// bView loads, and it reports rather than throws when bView's parent is not a BarManager.
        /// </summary>
        private void MoveFocusToUpdateBindings()
        {
            if (bView == null) return;
            BarManager bar = bView.Parent as BarManager;
            if (bar != null)
                bar.Focus(); // Esto es para hacer el UpdateBindding
            else
                ErrorReporter.ReportError("Bar es NULL en EntitySelection " +
                    "MoveFocusToUpdateBindings()", "MoveFocusToUpdateBindings");
        }

        /// <summary>
        /// Clears the grid's own column filter and search text first, then asks the controller to
        /// clear its filter fields; no new search is started.
        /// </summary>
        void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursorHelper(this))
                {
                    ClearGridFilters();
                    BrowserController.ClearFilter();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void bView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Returning when the button is disabled keeps the double-click, Return and menu paths
            // in line with the state EnableControls set.
            if (!bView.IsEnabled || !bView.IsEnabled) return;
            try
            {
                // Acts only when a row is focused. DoDoubleClick calls this with null event args.
                if (CurrentItem != null)
                    BrowserController.BtnView_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void bEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bEdit.IsEnabled || !bEdit.IsEnabled) return;
            try
            {
                if (CurrentItem != null)
                    BrowserController.BtnEdit_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Unlike view, edit and remove, creating needs no focused row.
            if (!bNew.IsEnabled || !bNew.IsEnabled) return;
            try
            {
                BrowserController.BtnCreate_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void bRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (!bRemove.IsEnabled || !bRemove.IsEnabled) return;
            if (CurrentItem != null)
            {
                try
                {
                    // The grid is refreshed only when the controller reports that the removal
                    // happened.
                    if (BrowserController.BtnRemove_Click(sender, e))
                    {
                        GridData.RefreshData();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, this);
                }
            }
        }

        void cView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The cell menu's info gives the row that was right-clicked. Focusing it before
                // delegating makes the bar handler's CurrentItem check, and the controller, work
                // on that row rather than on the previously focused one.
                GridCellMenuInfo mnuInfo = GridData.View.GridMenu.MenuInfo as GridCellMenuInfo;

                if (mnuInfo != null && mnuInfo.Row != null)
                {
                    int rowHandle = (int)mnuInfo.Row.RowHandle.Value;
                    GridData.View.FocusedRowHandle = rowHandle;
                    bView_ItemClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void cNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // New needs no row, so no menu row is focused before delegating.
                bNew_ItemClick(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void cEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var mnuInfo = GridData.View.GridMenu.MenuInfo as GridCellMenuInfo;

                if (mnuInfo != null && mnuInfo.Row != null)
                {
                    int rowHandle = (int)mnuInfo.Row.RowHandle.Value;
                    GridData.View.FocusedRowHandle = rowHandle;
                    bEdit_ItemClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void cRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                var mnuInfo = GridData.View.GridMenu.MenuInfo as GridCellMenuInfo;

                if (mnuInfo != null && mnuInfo.Row != null)
                {
                    int rowHandle = (int)mnuInfo.Row.RowHandle.Value;
                    GridData.View.FocusedRowHandle = rowHandle;
                    bRemove_ItemClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void gridData_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The grid raises Loaded again, for example on re-templating; setup runs only the
                // first time, while GridData is still null.
                if (GridData != null) return;

                GridData = (GridControl)sender;
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    DevExpress.Xpf.Core.Serialization.DXSerializer.SetSerializationID(GridData, "GridEntitySelection" + BrowserController.SelectionEntityType.Name);

                // In Multiple mode the ColSelect check column is added before the view's columns,
                // so it comes first, and cell navigation lets a single cell take the check edit.
                if (SelectionMode == MileLio.Commons.UI.Interfaces.SelectionType.Multiple)
                {
                    GridData.View.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.Cell;
                    GridData.Columns.Add((GridColumn)FindResource("ColSelect"));
                }

                // GridColumns must be non-null here. Each column is added read-only; its Tag may
                // then hide it or make it editable.
                foreach (GridColumn col in GridColumns)
                {
                    col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                    GridData.Columns.Add(col);
                    if (col.Tag != null && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    {
                        // The tag is matched by substring, so one tag can carry several flags.
                        // Example: HIDE_ON_MANAGER,ALLOW_EDIT hides the column in the manager
                        // application and makes it editable everywhere else.
                        if (StringUtils.ToStringOrEmpty(col.Tag).Contains("HIDE_ON_SALES") && BrowserController.App.ApplicationID == ApplicationID.SALES_DEPARTAMENTAL)
                            col.ShowInColumnChooser = col.Visible = false;
                        if (StringUtils.ToStringOrEmpty(col.Tag).Contains("HIDE_ON_MANAGER") && BrowserController.App.ApplicationID == ApplicationID.MANAGER_DEPARTAMENTAL)
                            col.ShowInColumnChooser = col.Visible = false;
                        if (StringUtils.ToStringOrEmpty(col.Tag).Contains("ALLOW_EDIT"))
                            col.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                    }
                }

                // Called after every column's AllowEditing is final, so the editable-column style
                // matches the tags.
                GridControlHelper.ReloadTableViewEditableColumnsStyle(GridData);
                // A DataRowTemplate needs the grid's view to be a TableView; any other view makes
                // this cast throw.
                if (DataRowTemplate != null)
                {
                    TableView tableView = (TableView)GridData.View;
                    tableView.DataRowTemplate = DataRowTemplate;
                }

                // The cell menu is enabled only if it would show something: a visible built-in
                // item or at least one customization. The c items must already have been captured
                // by their Initialized handlers. In the designer the menu is always on.
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    GridData.View.IsRowCellMenuEnabled = (cView.IsVisible || cEdit.IsVisible || cRemove.IsVisible || cNew.IsVisible) || (RowCellMenuCustomizations != null && RowCellMenuCustomizations.Count > 0);
                else
                    GridData.View.IsRowCellMenuEnabled = true;

                // The search starts before grouping options and extra summaries are applied below.
                if (FilterOnLoad)
                {
                    BtnSearch_Click(sender, e);
                }
                GridData.AutoExpandAllGroups = AutoExpandAllGroups;
                ((TableView)GridData.View).ShowGroupedColumns = ShowGroupedColumns;

                // Removing before adding keeps a single subscription even if this code runs again;
                // the handler reacts to Return in the grid.
                GridData.View.KeyUp -= new KeyEventHandler(GridDataView_PreviewKeyUp);
                GridData.View.KeyUp += new KeyEventHandler(GridDataView_PreviewKeyUp);
                // TotalSummary[0] is the grid's own first total summary, not one from the
                // TotalSummary property, which is appended afterwards. Example: columns A visible,
                // B hidden, C visible puts it under C. At least one visible column is needed.
                if (string.IsNullOrEmpty(TotalSummaryShowInColumn))
                    GridData.TotalSummary[0].ShowInColumn = GridData.Columns.Where(x => x.Visible == true).Last().FieldName;
                else
                    GridData.TotalSummary[0].ShowInColumn = TotalSummaryShowInColumn;
                if (TotalSummary != null)
                {
                    foreach (GridSummaryItem item in TotalSummary)
                        GridData.TotalSummary.Add(item);
                }
                if (GroupSummary != null)
                {
                    foreach (GridSummaryItem item in GroupSummary)
                        GridData.GroupSummary.Add(item);
                }

                // Deferred SetFilteredItems, DoSearch and SelectionOpened handlers run here, after
                // columns and summaries exist but before the row cell menu customizations are
                // added.
                if (GridControlLoaded != null)
                    GridControlLoaded(GridData, new EventArgs());

                LoadRowCellMenuCustomizations();

                if(BrowserController != null)
                {
                    // Hands the configured grid to the controller.
                    BrowserController.SetManinGridForCasosUsoGridView(GridData);
                }               
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Captures the card grid once and gives it CardView. SetFilteredItems sets this grid's
        /// ItemsSource, so it must have loaded before any rows are bound.
        /// </summary>
        private void CardViewGridData_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (CardViewGridControl != null) return;

                CardViewGridControl = (GridControl)sender;
                CardViewGridControl.View = CardView;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }       
        }

        /// <summary>
        /// Adds each matching customization's Item to the table view's row cell menu. An entry
        /// whose Item is null breaks into the debugger and is skipped.
        /// </summary>
        private void LoadRowCellMenuCustomizations()
        {
            if (RowCellMenuCustomizations != null)
            {
                TableView tableView = (TableView)GridData.View;
                // An entry is used when ShowInApp is null or equals the current application, and
                // it is not developer-only or ApplicationHelper.EsPCDesarrollo() returns true;
                // BarManager_Initialized applies the same rule.
                foreach (CustomBarItem item in RowCellMenuCustomizations)
                    if ((item.ShowInApp == null || item.ShowInApp.Value == ApplicationHelper.GetCurrentApplication()) && (!item.ShowOnlyForDevelopers || ApplicationHelper.EsPCDesarrollo()))
                    {
                        if (item.Item != null)
                        {
                            tableView.RowCellMenuCustomizations.Add(item.Item);
                        }
                        else
                        {
                            WindowExtensions.BreakIntoDebugger(); //Verificar el item (Debe Ser BarItem)
                        }
                    }
            }
        }

        /// <summary>
        /// Holds the footer content control; GridDataView_FocusedRowHandleChanged sets its Content
        /// to the focused row.
        /// </summary>
        private ContentControl FooterTemplateContentControl = null;
        private void RowDetailContent_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FooterTemplateContentControl = sender as ContentControl;
                // A template selector is created only if none is set yet, so a repeated Loaded
                // does not replace it. With no footer template the control is collapsed.
                if (FooterDataRowTemplate != null && FooterTemplateContentControl.ContentTemplateSelector == null)
                    FooterTemplateContentControl.ContentTemplateSelector = new RowDetailTemplateSelector(FooterDataRowTemplate);
                else if (FooterDataRowTemplate == null)
                    FooterTemplateContentControl.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Skipped in the designer. Customizations are added in list order, each with optional
        /// separators before and after its link. The bar manager must have at least one bar.
        /// </summary>
        private void BarManager_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    return;

                BarManager bar = sender as BarManager;

                if (BarCustomizations != null)
                {
                    foreach (CustomBarItem item in BarCustomizations)
                        if ((item.ShowInApp == null || item.ShowInApp.Value == ApplicationHelper.GetCurrentApplication()) && (!item.ShowOnlyForDevelopers || ApplicationHelper.EsPCDesarrollo()))
                        {
                            if (item.Item != null)
                            {
                                // The item goes into the manager's Items and its link into the
                                // first bar; both are needed for it to show.
                                bar.Items.Add(item.Item);

                                if (item.HasSeparatorBeforeItem)
                                    bar.Bars[0].ItemLinks.Add(new BarItemLinkSeparator());

                                bar.Bars[0].ItemLinks.Add(item.Link);

                                if (item.HasSeparatorAfterItem)
                                    bar.Bars[0].ItemLinks.Add(new BarItemLinkSeparator());
                            }
                            else
                            {
                                WindowExtensions.BreakIntoDebugger();
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The Loaded handlers below capture each control once. In the designer they return first,
        /// so the fields stay null there.
        /// </summary>
        private void bRefresh_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bRefresh != null) return;
                bRefresh = (BarButtonItem)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnSearch_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bSearch != null) return;
                bSearch = (Button)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void btnSelect_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bSelect != null) return;
                bSelect = (Button)sender;
                // Visible only in a selection mode and when ShowSelectButtonIfModeMulti allows it.
                if (SelectionMode != Interfaces.SelectionType.None && ShowSelectButtonIfModeMulti)
                {
                    bSelect.Visibility = Visibility.Visible;
                }
                else
                {
                    bSelect.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The clear button is not stored; its visibility is taken from ShowClearButton on every
        /// load.
        /// </summary>
        private void bClear_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                ((Button)sender).Visibility = BrowserController.ShowClearButton ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bEdit_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bEdit != null) return;
                bEdit = (BarButtonItem)sender;
                // Visibility and enabled state both start from the controller flag. Later,
                // EnableControls changes only the enabled state, and only for visible items.
                bEdit.IsVisible = bEdit.IsEnabled = BrowserController.ShowEditEntityControl;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bRemove_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bRemove != null) return;
                bRemove = (BarButtonItem)sender;
                bRemove.IsVisible = bRemove.IsEnabled = BrowserController.ShowRemoveButton;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bView != null) return;
                bView = (BarButtonItem)sender;
                bView.IsVisible = bView.IsEnabled = BrowserController.ShowViewFichaControl;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bNew_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bNew != null) return;
                bNew = (BarButtonItem)sender;
                bNew.IsVisible = bNew.IsEnabled = BrowserController.ShowNewEntityControl;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bSelAll_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bSelAll != null) return;
                bSelAll = (BarButtonItem)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bSelNone_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                if (bSelNone != null) return;
                bSelNone = (BarButtonItem)sender;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The menu items are captured before the design-mode check, so the fields are set even in
        /// the designer, where gridData_Loaded does not read them.
        /// </summary>
        private void cView_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (cView != null) return;
                cView = (BarButtonItem)sender;
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                cView.IsVisible = cView.IsEnabled = BrowserController.ShowViewFichaControl;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void cNew_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (cNew != null) return;
                cNew = (BarButtonItem)sender;
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                cNew.IsVisible = cNew.IsEnabled = BrowserController.ShowNewEntityControl;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void cEdit_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (cEdit != null) return;
                cEdit = (BarButtonItem)sender;
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                cEdit.IsVisible = cEdit.IsEnabled = BrowserController.ShowEditEntityControl;
                // Clears any key gesture on this menu item, so the item has no keyboard shortcut.
                cEdit.KeyGesture = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void cRemove_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (cRemove != null) return;
                cRemove = (BarButtonItem)sender;
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                cRemove.IsVisible = cRemove.IsEnabled = BrowserController.ShowRemoveButton;
                // Clears any key gesture on the remove menu item, as for the edit menu item.
                cRemove.KeyGesture = null;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtTitle != null) return;
                txtTitle = (TextBlock)sender;
                // Copies any title set through ScreenTitle before this element existed.
                txtTitle.Text = m_StringTitle;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TitleBorder_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ContentTitle != null) return;
                ContentTitle = sender as FrameworkElement;
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                // Runs only after ContentTitle is set, so the controller can reach the title
                // element.
                BrowserController.SetTitleElementVisibility();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Expander != null) return;
                Expander = sender as Expander;
                // Gives the control a minimum height of the filter area plus 150 unless one is
                // already set. Example: a filter expander 90 high gives MinHeight 240.
                if (MinHeight == 0)
                    MinHeight = Expander.ActualHeight + 150;

                Border border = Expander.Content as Border;
                border.Background = Brushes.White;
                border.BorderBrush = Brushes.White;

                Brush background = null;
                Brush borderBrush = null;
                // With no filter content, or content that is not visible, the border stays white;
                // otherwise it gets a highlighted background and a border colour parsed from the
                // hex string.
                if (Content == null || (Content as UIElement).Visibility != Visibility.Visible)
                {
                    background = Brushes.White;
                    borderBrush = Brushes.White;
                }
                else
                {
                    background = Brushes.Cornsilk;
                    borderBrush = new BrushConverter().ConvertFrom("#FFF0DD93") as SolidColorBrush;
                }
                border.Background = background;
                border.BorderBrush = borderBrush;

                // Applies a collapse that a search requested before this expander existed, then
                // clears the request so later loads do not collapse it again.
                if (CollapseExpanderOnExpanderLoaded)
                {
                    Expander.IsExpanded = false;
                    CollapseExpanderOnExpanderLoaded = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ValidationContainer_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                // Attaches the key handlers to each BaseEdit inside the filter content, removing
                // them first so repeated loads do not double them.
                UIHelper.IterateFrameworkElementsInVisual(this.Content as Visual, elem =>
                {
                    if (elem is BaseEdit)
                    {
                        (elem as BaseEdit).PreviewKeyUp -= new KeyEventHandler(EntitySelection_PreviewKeyUp);
                        (elem as BaseEdit).PreviewKeyUp += new KeyEventHandler(EntitySelection_PreviewKeyUp);
                        (elem as BaseEdit).KeyDown -= new KeyEventHandler(EntitySelection_KeyDown);
                        (elem as BaseEdit).KeyDown += new KeyEventHandler(EntitySelection_KeyDown);
                    }

                    return false;
                });
                // Registers the filter container with the controller, then focuses the first
                // enabled control in it.
                BrowserController.ValidationContainer = sender as FrameworkElement;
                UIHelper.FocusFirstEnabledControl(sender as FrameworkElement);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Header text set before the footer expander existed; applied in
        /// RowDetailExpander_Initialized.
        /// </summary>
        private string FooterTemplateExpanderHeaderToSetOninit;
        /// <summary>
        /// Captures the footer expander on every call. Without a footer template it is collapsed;
        /// otherwise row 2 of the nearest ancestor Grid gets the remembered height.
        /// </summary>
        private void RowDetailExpander_Initialized(object sender, EventArgs e)
        {
            try
            {
                FooterTemplateExpander = sender as Expander;
                if (FooterDataRowTemplate == null)
                {
                    FooterTemplateExpander.Visibility = Visibility.Collapsed;
                    return;
                }

                if (!StringUtils.IsNullOrWhiteSpace(FooterTemplateExpanderHeaderToSetOninit))
                    FooterTemplateExpander.Header = FooterTemplateExpanderHeaderToSetOninit;

                Grid grdRowContainer = CommonsUIHelper.FindAncestor<Grid>(FooterTemplateExpander);
                grdRowContainer.RowDefinitions[2].Height = new GridLength(FooterTemplateExpanderLastHeight);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridData_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Ignores double-clicks made while the right button is held down.
                if (e.RightButton == MouseButtonState.Pressed)
                    return;

                int rowHandle = GridData.View.GetRowHandleByMouseEventArgs(e);
                // Negative handles, such as group rows or points outside any data row, are
                // ignored.
                if (rowHandle < 0) return;

                object entity = GridData.GetRow(rowHandle);
                DoDoubleClick(entity, sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridData_CustomSummary(object sender, CustomSummaryEventArgs e)
        {
            try
            {
                // Only the Multiple mode's total over the IsMultiSelected column is computed here.
                // Its value is the controller's selected count: with 3 of 50 rows checked it shows
                // 3.
                if (SelectionMode != MileLio.Commons.UI.Interfaces.SelectionType.Multiple) return;
                if (((GridSummaryItem)e.Item).FieldName != "IsMultiSelected") return;
                if (!e.IsTotalSummary) return;

                e.TotalValue = BrowserController.SelectedItems.Count;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridDataView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Return selects when a selection mode is active; otherwise it acts like a
                // double-click on the focused row.
                if (e.Key == Key.Return)
                {
                    if (SelectionMode != MileLio.Commons.UI.Interfaces.SelectionType.None)
                        BtnSelect_Click(sender, e);
                    else
                        DoDoubleClick(GridData.GetFocusedRow(), sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void GridDataView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                if (GridData == null) return;

                // Tells the controller the new current row before updating the footer and
                // forwarding the event.
                BrowserController.SetSelectedItem(CurrentItem);
                if (FooterTemplateContentControl != null)
                {
                    RowData rowData = GridData.View.FocusedRowData as RowData;
                    // A negative handle, for example a focused group row, clears the footer
                    // instead of showing row data.
                    if (rowData.RowHandle.Value >= 0)
                        FooterTemplateContentControl.Content = rowData.Row;
                    else
                        FooterTemplateContentControl.Content = null;
                }

                BrowserController.FocusedRowHandleChanged(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void TableView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                if (e.Column == null) return;
                if (SelectionMode == MileLio.Commons.UI.Interfaces.SelectionType.Multiple && e.Column.FieldName.Equals("IsMultiSelected"))
                {
                    // In Multiple mode a checked box adds the row to the controller's selection
                    // and an unchecked box removes it; a value that is not bool changes nothing.
                    EntitySelectionData eos = e.Row as EntitySelectionData;
                    if (e.Value is bool)
                    {
                        if ((bool)e.Value)
                            BrowserController.AddToSelectedItems(eos);
                        else
                            BrowserController.RemoveFromSelectedItems(eos);
                    }
                }

                if (e.Column.FieldName == "IsMultiSelected")
                {
                    // Runs for any IsMultiSelected change. It moves focus away and back, then
                    // recalculates the total (the selected count from GridData_CustomSummary) and
                    // the buttons' enabled state.
                    GridControlHelper.ChangeFocusedRowAndSetBack(GridData);

                    GridData.UpdateTotalSummary();
                    EnableControls();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No sé por qué hay que hacer esto
                if (SelectionMode == MileLio.Commons.UI.Interfaces.SelectionType.Multiple)
                {
                    // Sets the focused row to -1 and back, leaving the same row focused.
                    int focusedHandle = GridData.View.FocusedRowHandle;
                    GridData.View.FocusedRowHandle = -1;
                    GridData.View.FocusedRowHandle = focusedHandle;
                }
                else
                {
                    // With exactly one visible row and nothing current, that row is focused so
                    // there is an item to select.
                    if (GridData.VisibleRowCount == 1 && GridData.View.DataControl.CurrentItem == null)
                    {
                        GridData.View.FocusedRowHandle = 0;
                    }
                }

                BrowserController.BtnSelect_Click(sender, e);
                // Returns focus to the first enabled control once the selection is handed to the
                // controller.
                UIHelper.FocusFirstEnabledControl(this);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing is left entirely to the controller.
                BrowserController.BtnClose_Click(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void BSelAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!bSelAll.IsEnabled || !bSelAll.IsEnabled) return;

                if (GridData.ItemsSource != null)
                {
                    using (new WaitCursorHelper(this))
                    {
                        // Replaces the selection with the rows currently visible under the active
                        // filter. Example: a filter showing 12 of 40 rows leaves exactly those 12
                        // selected. The refresh redraws the check column.
                        GridData.BeginDataUpdate();
                        BrowserController.ClearSelectedItems();
                        List<EntitySelectionData> visibleRows = GridControlHelper.GetVisibleRows<EntitySelectionData>(GridData);
                        foreach (EntitySelectionData eos in visibleRows)
                            BrowserController.AddToSelectedItems(eos);

                        GridData.EndDataUpdate();
                        GridData.RefreshData();
                        EnableControls();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void BSelNone_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (!bSelNone.IsEnabled || !bSelNone.IsEnabled) return;

                if (GridData.ItemsSource != null)
                {
                    using (new WaitCursorHelper(this))
                    {
                        // Clears the whole selection inside a data update, then refreshes so every
                        // check box redraws unchecked.
                        GridData.BeginDataUpdate();
                        BrowserController.ClearSelectedItems();
                        GridData.EndDataUpdate();
                        GridData.RefreshData();
                        EnableControls();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expander events are passed on only when someone has subscribed.
                if (FilterExpandedChanged != null)
                    FilterExpandedChanged(sender, new FilterExpandedEventArgs(ExpanderAction.EXPANDED));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FilterExpandedChanged != null)
                    FilterExpandedChanged(sender, new FilterExpandedEventArgs(ExpanderAction.COLLAPSED));
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            // When the item has no command target, the grid's view is used. Unlike export, this
            // method does not catch exceptions.
            if (e.Item.CommandTarget == null)
                e.Item.CommandTarget = GridData?.View;
            BrowserController.PrintPreviewGrid_ItemClick(sender, e);
        }

        public void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Defaults the export target to the grid's view, as print preview does.
                if (e.Item.CommandTarget == null)
                    e.Item.CommandTarget = GridData?.View;
                GridControlHelper.ExportGridToExcel(e.Item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        void Refresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    // Refresh re-runs the same search as the search button.
                    DoSearch(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void RowDetailExpander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs for both states and checks IsExpanded. Collapsing saves row 2's actual
                // height and shrinks the row to 25, leaving room for the header; expanding
                // restores the saved height.
                Grid grdRowContainer = CommonsUIHelper.FindAncestor<Grid>(FooterTemplateExpander);
                if (FooterTemplateExpander.IsExpanded)
                    grdRowContainer.RowDefinitions[2].Height = new GridLength(FooterTemplateExpanderLastHeight);
                else
                {
                    FooterTemplateExpanderLastHeight = grdRowContainer.RowDefinitions[2].ActualHeight;
                    grdRowContainer.RowDefinitions[2].Height = new GridLength(25);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }        
        }

        private void AddUnboundColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Unlike print and export, the default target here is the grid control itself, not
                // its view.
                if (e.Item.CommandTarget == null)
                    e.Item.CommandTarget = GridData;
                GridControlHelper.AddUnboundColumn(e.Item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void Opened()
        {
            // If the grid has not loaded, the event waits for GridControlLoaded. That deferred
            // handler reads SelectionOpened when it runs, so later subscribers are called too.
            // Each call made before load queues one more raise.
            if (SelectionOpened != null)
            {
                if (GridData != null)
                    SelectionOpened(this, new EventArgs());
                else
                {
                    this.GridControlLoaded += (a, b) =>
                    {
                        SelectionOpened(this, new EventArgs());
                    };
                }
            }
            // Builds the title, then clears any grid filter left from an earlier opening.
            BrowserController.MakeTitle();
            if (GridData != null)
                ClearGridFilters();
        }

        /// <summary>
        /// The gate is a non-empty selection in Multiple mode and a focused row otherwise. Edit and
        /// remove also need the controller's flags. Hidden items and the select-all, select-none
        /// and new items are left unchanged.
        /// </summary>
        private void EnableControls()
        {
            bool canGo = false;

            if (SelectionMode == MileLio.Commons.UI.Interfaces.SelectionType.Multiple)
                canGo = BrowserController.SelectedItems.Count > 0;
            else
                canGo = CurrentItem != null;

            if (bView != null && bView.IsVisible)
                bView.IsEnabled = canGo;
            if (bEdit != null && bEdit.IsVisible)
                bEdit.IsEnabled = canGo && BrowserController.ShowEditEntityControl;
            if (bRemove != null && bRemove.IsVisible)
                bRemove.IsEnabled = canGo && BrowserController.ShowRemoveButton;
            if (bSelect != null && bSelect.IsVisible)
                bSelect.IsEnabled = canGo;

            if (cView != null && cView.IsVisible)
                cView.IsEnabled = canGo;
            if (cEdit != null && cEdit.IsVisible)
                cEdit.IsEnabled = canGo && BrowserController.ShowEditEntityControl;
            if (cRemove != null && cRemove.IsVisible)
                cRemove.IsEnabled = canGo && BrowserController.ShowRemoveButton;
        }

        /// <summary>
        /// Always binds a new ArrayList, empty when ds is null, so later Add and Remove calls in
        /// Update and RefreshDataSourceItem never change the caller's list. Both grids share this
        /// one list, so CardViewGridControl must be loaded before this runs. Rows given before the
        /// grid loads are set when it loads.
        /// </summary>
        public void SetFilteredItems(List<EntitySelectionData> ds)
        {
            // When the grid is not loaded yet, the list is bound when GridControlLoaded fires.
            // Several calls made before load run in order, so the last list wins.
            if (GridData != null)
            {
                IList newDataSource;
                if (ds != null)
                    newDataSource = new ArrayList(ds);
                else
                    newDataSource = new ArrayList();

                try
                {
                    GridData.ItemsSource = newDataSource;
                    CardViewGridControl.ItemsSource = newDataSource;
                }
                catch (InvalidOperationException ivOpEx)
                {
                    // A type mismatch between a check edit and a text edit, reported in English or
                    // Spanish, is logged and the rest of this method still runs; any other
                    // InvalidOperationException is rethrown.
                    if (ivOpEx.Message.Contains("'CheckEdit' TargetType does not match type of element 'TextEdit'") ||
                            ivOpEx.Message.Contains("El TargetType 'CheckEdit' no coincide con el tipo de elemento 'TextEdit'"))
                        ErrorReporter.ReportError(ivOpEx.Message +
                            " en linea 1184 EntitiSelection.xamlPantalla: " + this.GetType().FullName, "Tipos en grilla entitySelection");
                    else
                        throw ivOpEx;
                }

                GridData.RefreshData();
                // Setting -1 first makes MoveFirstRow change the focus even if row 0 was focused
                // before. That fires the focused-row handler, which updates the controller and the
                // footer.
                GridData.View.FocusedRowHandle = -1;
                GridData.View.MoveFirstRow();
                EnableControls();

                // A search that refills the grid drops the previous selection unless
                // ClearingSearchForClose is set.
                if (!ClearingSearchForClose)
                    BrowserController.ClearSelectedItems();
            }
            else
                GridControlLoaded += (a, b) => SetFilteredItems(ds);
        }

        /// <summary>
        /// Null before the grid loads, or when the bound source is not an IList.
        /// </summary>
        public IList ItemsSource
        {
            get
            {
                if (GridData != null)
                    return GridData.ItemsSource as IList;
                else
                    return null;
            }
        }

        /// <summary>
        /// The search and refresh buttons are disabled for the whole run; the finally block
        /// re-enables them even when an exception propagates.
        /// </summary>
        public void DoSearch(WaitCursorHelper wait = null)
        {
            try
            {
                EnableSearchButtons(false);
                // With validation errors nothing is fetched and an information message is shown
                // instead.
                if (!BrowserController.GetHasValidationErrors())
                {
                    // Commits the editor that has focus before the filters are read.
                    MoveFocusToUpdateBindings();

                    if (CollapseExpanderAfterSearch)
                    {
                        if (Expander != null)
                            Expander.IsExpanded = false;
                        else
                            CollapseExpanderOnExpanderLoaded = true;
                    }

                    if (GridData != null)
                    {
                        // Clearing ItemsSource before the fetch keeps old rows from showing during
                        // the search; the results then go through SetFilteredItems,
                        // AfterFilterdItemsSet and SearchExecuted, in that order.
                        GridControlHelper.HandleSearch(GridData, wait, waitCursor =>
                        {
                            GridData.ItemsSource = null;
                            List<EntitySelectionData> lista = null;
                            lista = BrowserController.GetFilteredItems(waitCursor);
                            SetFilteredItems(lista);
                            BrowserController.AfterFilterdItemsSet();
                            if (SearchExecuted != null)
                                SearchExecuted(this, new EntitySelectionSearchExecutedArgs() { Result = lista });
                        });
                    }
                    else
                    {
                        // Before the grid loads, the whole search is queued on GridControlLoaded
                        // and runs with the wait helper passed in here.
                        GridControlLoaded += (a, b) =>
                        {
                            GridControlHelper.HandleSearch(GridData, wait, waitCursor =>
                            {
                                List<EntitySelectionData> lista = BrowserController.GetFilteredItems(waitCursor);
                                SetFilteredItems(lista);
                                BrowserController.AfterFilterdItemsSet();
                                if (SearchExecuted != null)
                                    SearchExecuted(this, new EntitySelectionSearchExecutedArgs() { Result = lista });
                            });
                        };
                    }
                }
                else
                {
                    MessageHandler.ShowInformationMessage(BrowserController.ContainerWindow, Properties.Labels.EntitySelection_ValidationErrors, wait);
                }
            }
            finally
            {
                EnableSearchButtons(true);
            }
        }

        private void EntitySelection_KeyPressed(EntitySelectionEdit sender, Key key)
        {
            try
            {
                // The result of KeyPressed is ignored here.
                KeyPressed(sender, key);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void EntitySelection_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Up and Down in a filter editor move focus into the grid, except in popup
                // editors, which use the arrows themselves.
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    if (sender is PopupBaseEdit) return;

                    GridData.View.Focus();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void EntitySelection_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Marks the key handled only when it started a search, so other keys keep their
                // normal behaviour.
                e.Handled = KeyPressed(sender, e.Key);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private bool KeyPressed(object sender, Key key)
        {
            if (key == Key.Return)
            {
                // Return while a popup is open belongs to the popup, so no search starts.
                if (sender is PopupBaseEdit && (sender as PopupBaseEdit).IsPopupOpen) return false;
                // Moving focus forward and back commits the editor's value to its binding and
                // returns focus to the same editor before the search.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    DoSearch(wait);
                }
                return true;
            }
            return false;
        }

        void DoDoubleClick(object entity, object sender, RoutedEventArgs e)
        {
            // Null rows do nothing. Single mode selects the row; Multiple mode toggles its
            // membership in the selection; None opens view if allowed, otherwise edit.
            if (entity == null) return;
            switch (SelectionMode)
            {
                case Interfaces.SelectionType.Single:
                    BtnSelect_Click(sender, e);
                    break;
                case Interfaces.SelectionType.Multiple:
                    // Toggling: a selected row is removed and an unselected row is added, then the
                    // grid and buttons are refreshed.
                    if (BrowserController.ContainsSelectedItems(entity))
                        BrowserController.RemoveFromSelectedItems(entity);
                    else
                        BrowserController.AddToSelectedItems(entity);

                    GridData.RefreshData();
                    EnableControls();
                    break;
                case Interfaces.SelectionType.None:
                    if (BrowserController.ShowViewFichaControl) this.bView_ItemClick(sender, null);
                    else if (BrowserController.ShowEditEntityControl) this.bEdit_ItemClick(sender, null);
                    break;
            }
        }

        public void ExpandExpander(bool expand)
        {
            // Does nothing before the filter expander has loaded.
            if (Expander != null)
                Expander.IsExpanded = expand;
        }

        /// <summary>
        /// Clears only the grid's column filter and search text; the controller's filter fields
        /// stay as they are.
        /// </summary>
        public void ClearGridFilters()
        {
            if (GridData != null)
            {
                GridData.FilterString = null;
                GridData.View.SearchString = null;
            }
        }

        void EnableSearchButtons(bool enable)
        {
            try
            {
                // The enabled state changes only when both buttons are captured; if either is
                // missing, neither is touched.
                if (bSearch != null && bRefresh != null)
                    this.bSearch.IsEnabled = bRefresh.IsEnabled = enable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void OnViewSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            // AddedItems[0] must be a string. When it matches neither label, both flags become
            // false.
            this.IsSelectedViewTable = (string)args.AddedItems[0] == Properties.Labels.VistaTablas;
            this.IsSelectedViewCard = (string)args.AddedItems[0] == Properties.Labels.VistaTarjetas;
        }

        /// <summary>
        /// Merges one saved entity into the bound list by ID, then tells the controller whether it
        /// was created or edited. Removal only drops the row. The list is usually shared with the
        /// card grid through SetFilteredItems, so changes appear there too, except when a new list
        /// is made below.
        /// </summary>
        public void Update(object o, bool isCreation, bool isRemoval, WaitCursorHelper wait)
        {
            if (o == null)
                return;

            ISTEntity entity = o as ISTEntity;
            if (entity == null)
                return;

            // True when the bound list already has a row with the entity's ID, whatever the name
            // says.
            bool toInsert = GridData.ItemsSource != null && (GridData.ItemsSource as IList).Cast<EntitySelectionData>().Where(x => x.ID == entity.ID).Any();

            EntitySelectionData entidad = null;

            // Removal takes out the row with that ID and refreshes; EntityCreated and EntityEdited
            // are not called for removals.
            if (isRemoval)
            {
                var item = (GridData.ItemsSource as IList).Cast<EntitySelectionData>().Where(x => x.ID == entity.ID).First();
                if (item != null)
                {
                    (GridData.ItemsSource as IList).Remove(item);
                    GridData.RefreshData();
                }
            }
            else
            {
                // An existing row is rebuilt from the refreshed entity and put back at the same
                // index, so its position is kept. If CreateDataFromEntity returns null, a full
                // search is run instead.
                if (GridData.ItemsSource != null && toInsert)
                {
                    BrowserController.RefreshObject(o);
                    var item = (GridData.ItemsSource as IList).Cast<EntitySelectionData>().Where(x => x.ID == entity.ID).First();
                    int index = (GridData.ItemsSource as IList).IndexOf(item);
                    entidad = BrowserController.CreateDataFromEntity(o as ISTEntity);
                    if (entidad == null)
                        BtnSearch_Click(null, null);
                    else
                    {
                        entidad.ID = entity.ID;
                        (GridData.ItemsSource as IList)[index] = entidad;
                    }
                }
                else
                {
                    // A row not yet listed is built from the entity and appended; a null result
                    // falls back to a full search.
                    entidad = BrowserController.CreateDataFromEntity(entity);
                    if (entidad == null)
                        BtnSearch_Click(null, null);
                    else
                    {
                        entidad.ID = entity.ID;
                        // With nothing bound, a new one-row list is bound to GridData only; the
                        // card grid is not given it.
                        if (GridData.ItemsSource == null)
                        {
                            IList ds = new ArrayList(new List<EntitySelectionData>() { entidad });
                            GridData.ItemsSource = ds;
                        }
                        else
                            (GridData.ItemsSource as IList).Add(entidad);
                    }
                }
                GridData.RefreshData();
                // The controller is told after the refresh, with the entity and the row built for
                // it (null when a full search was run).
                if (isCreation)
                    BrowserController.EntityCreated(entity, entidad, wait);
                else
                    BrowserController.EntityEdited(entity, entidad, wait);
            }
        }

        /// <summary>
        /// Both properties pass straight through to the controller, which owns the saved grid
        /// views.
        /// </summary>
        public Entities.CasoUsoGridView SelectedCasoUsoGridView
        {
            get { return BrowserController.SelectedCasoUsoGridView; }
            set { BrowserController.SelectedCasoUsoGridView = value; }
        }

        public ObservableCollection<Entities.CasoUsoGridView> ListaObsCasoUsoGridView
        {
            get { return BrowserController.ListaObsCasoUsoGridView; }
        }

        /// <summary>
        /// These view handlers only forward to the controller, which holds all saved-view logic.
        /// </summary>
        private void NewView_ItemClick(object sender, ItemClickEventArgs e)
        {
            BrowserController.NewView_ItemClick(sender, e);
        }

        private void bRemoveView_ItemClick(object sender, ItemClickEventArgs e)
        {
            BrowserController.BRemoveView_ItemClick(sender, e);
        }

        private void CmbView_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            BrowserController.CmbView_SelectedIndexChanged(sender, e);
        }

        private void bPublicView_ItemClick(object sender, ItemClickEventArgs e)
        {
            BrowserController.BPublicView_ItemClick(sender, e);
        }

        private void bPrivateView_ItemClick(object sender, ItemClickEventArgs e)
        {
            BrowserController.BPrivateView_ItemClick(sender, e);
        }

        private void bPublicView_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserController.BPublicView_Loaded(sender, e);
        }

        private void bPrivateView_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserController.BPrivateView_Loaded(sender, e);
        }

        private void bNewView_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserController.BNewView_Loaded(sender, e);
        }

        private void bRemoveView_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserController.BRemoveView_Loaded(sender, e);
        }

        private void LookUpEditExtended_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserController.LookUpEditExtended_Loaded(sender, e);         
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raised only when someone has subscribed.
            if (CardImage_MouseLeftButtonDown != null)
                CardImage_MouseLeftButtonDown(sender, e);
        }
        public void RefreshDataSourceItem(EntitySelectionData oldItem, EntitySelectionData newItem)
        {
            // Unlike Update, the new row goes to the end of the list rather than the old position,
            // then it is selected. A null newItem makes this a plain removal. It needs a loaded
            // grid, since ItemsSource is null before that.
            this.ItemsSource.Remove(oldItem);
            if (newItem != null)
                this.ItemsSource.Add(newItem);
            this.GridData.RefreshData();
            if (newItem != null)
                this.GridData.SelectedItem = newItem;
        }
    }
}
