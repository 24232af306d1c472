using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Base of every screen (use case). It holds the application, the facade and a QueryHelper of
    /// its own, and runs the save, cancel and close cycle: a close with unsaved changes asks
    /// whether to save them first. Shown with ShowPopup it lives in a CasoUsoWindow.
    /// </summary>
    public class CasoUso : UserControl, ICasoUso, INotifyPropertyChanged
    {
        private QueryHelper _queryHelper;
        private Window _containerWindow;
        private string _titulo;
        private string _title;
        private bool _isModified;
        private bool _isModificationControlEnabled = true;
        private bool _loadedOnce;
        private bool _closingByCode;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler TituloChanged;

        /// <summary>
        /// Raised the first time the screen is loaded in its container, when ContainerWindow is
        /// already known.
        /// </summary>
        public event EventHandler Opened;

        /// <summary>
        /// Raised after the first load, once the screen's controls exist.
        /// </summary>
        public event RoutedEventHandler AfterLoaded;

        /// <summary>
        /// Raised when the screen is about to close; a handler may cancel the close.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Raised once the screen has been closed, after the closing handlers let it close.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// The screen is its own DataContext, so its views bind straight to its properties.
        /// </summary>
        public CasoUso()
        {
            DataContext = this;
            DisposeContextOnClosed = true;
            ConfirmOnCancel = true;
            PopupMaxWidth = double.PositiveInfinity;
            Loaded += CasoUso_Loaded;
        }

        public CasoUso(IIPointApp app)
            : this()
        {
            App = app;
            if (app != null)
                Facade = app.Facade;
        }

        #region Application, session and data

        public IIPointApp App { get; protected set; }

        public CommonFacade Facade { get; protected set; }

        public ISessionManager ISessionManager
        {
            get { return App != null ? App.SessionManager : null; }
        }

        /// <summary>
        /// Created on first use. A screen may set its own (for example one lent by its caller),
        /// and then usually sets DisposeContextOnClosed to false.
        /// </summary>
        protected QueryHelper _QueryHelper
        {
            get
            {
                if (_queryHelper == null)
                    _queryHelper = new QueryHelper();
                return _queryHelper;
            }
            set { _queryHelper = value; }
        }

        /// <summary>
        /// When true (the default) the QueryHelper is disposed once the screen is closed.
        /// </summary>
        public bool DisposeContextOnClosed { get; set; }

        protected bool IsSalesAPP
        {
            get { return App != null && App.ApplicationID == ApplicationID.MileLioSales; }
        }

        #endregion

        #region Container and title

        /// <summary>
        /// The window that shows the screen. Its closing and closed events run the screen's own
        /// closing cycle.
        /// </summary>
        public Window ContainerWindow
        {
            get { return _containerWindow; }
            set
            {
                if (_containerWindow == value)
                    return;

                if (_containerWindow != null)
                {
                    _containerWindow.Closing -= ContainerWindow_Closing;
                    _containerWindow.Closed -= ContainerWindow_Closed;
                }

                _containerWindow = value;

                if (_containerWindow != null)
                {
                    _containerWindow.Closing += ContainerWindow_Closing;
                    _containerWindow.Closed += ContainerWindow_Closed;
                }
            }
        }

        /// <summary>
        /// The docking panel that shows the screen when the host docks it instead of using a
        /// window.
        /// </summary>
        public DocumentPanel Panel { get; set; }

        public string Titulo
        {
            get { return _titulo; }
            set
            {
                _titulo = value;
                OnTituloChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The title that the view gives the screen (a Title attribute); it sets Titulo too.</summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Titulo = value;
            }
        }

        public virtual void OnTituloChanged(object sender, EventArgs e)
        {
            if (TituloChanged != null)
                TituloChanged(sender, e);
        }

        public bool IsPopup { get; set; }

        public bool IsPopupMaximized { get; set; }

        /// <summary>
        /// The popup window sizes itself to the screen, up to PopupMaxWidth.
        /// </summary>
        public bool PopupSizeToContent { get; set; }

        public double PopupMaxWidth { get; set; }

        /// <summary>
        /// The element that shows the screen's own title; it is hidden when the screen is a popup,
        /// because the window's title bar shows the title then, unless it holds the screen's
        /// buttons.
        /// </summary>
        public virtual FrameworkElement ContentTitleElement
        {
            get { return null; }
        }

        public virtual void SetTitleElementVisibility()
        {
            FrameworkElement title = ContentTitleElement;
            if (title != null)
                title.Visibility = IsPopup && !UIHelper.IterateFrameworkElementsInVisual(title, c => c is ButtonBase) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Opens the screen in a CasoUsoWindow as a dialog and returns CasoResult once it closes.
        /// </summary>
        public virtual bool ShowPopup(Window owner, WaitCursorHelper waitCursor)
        {
            CasoResult = false;
            CasoUsoWindow window = new CasoUsoWindow(owner, this);
            OnTituloChanged(this, EventArgs.Empty);
            window.ShowWindowDialog(waitCursor);
            return CasoResult;
        }

        public bool ShowPopup(Window owner)
        {
            using (WaitCursorHelper wait = WaitCursor())
            {
                return ShowPopup(owner, wait);
            }
        }

        /// <summary>
        /// Opens the screen in a CasoUsoWindow without waiting for it to close.
        /// </summary>
        public virtual void ShowNonModalPopup(Window owner, WaitCursorHelper waitCursor)
        {
            CasoResult = false;
            CasoUsoWindow window = new CasoUsoWindow(owner, this);
            OnTituloChanged(this, EventArgs.Empty);
            window.Show();
        }

        /// <summary>
        /// Returns a new helper each call; pass it down rather than calling again in nested work.
        /// </summary>
        public WaitCursorHelper WaitCursor()
        {
            return new WaitCursorHelper(this);
        }

        private void CasoUso_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_loadedOnce)
                    return;
                _loadedOnce = true;

                SetTitleElementVisibility();
                TrackModifications();

                if (Opened != null)
                    Opened(this, EventArgs.Empty);

                if (AfterLoaded != null)
                    AfterLoaded(this, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Modifications

        /// <summary>
        /// True once the user changed something that is not saved yet.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                _isModified = value;
                RaisePropertyChanged("IsModified");
            }
        }

        /// <summary>
        /// While false, edits do not mark the screen as modified, so closing it asks nothing.
        /// </summary>
        public bool IsModificationControlEnabled
        {
            get { return _isModificationControlEnabled; }
            set
            {
                _isModificationControlEnabled = value;
                RaisePropertyChanged("IsModificationControlEnabled");
            }
        }

        /// <summary>
        /// The part of the screen whose editors mark it as modified when their value changes; by
        /// default the whole content. Null turns the tracking off.
        /// </summary>
        protected virtual Visual ModificationControlContainer
        {
            get { return Content as Visual; }
        }

        public virtual void SetModified(FrameworkElement sender)
        {
            if (IsModificationControlEnabled)
                IsModified = true;
        }

        private void TrackModifications()
        {
            Visual container = ModificationControlContainer;
            if (container == null)
                return;

            UIHelper.IterateFrameworkElementsInVisual(container, elem =>
            {
                BaseEdit edit = elem as BaseEdit;
                if (edit != null)
                {
                    edit.EditValueChanged -= TrackedEdit_EditValueChanged;
                    edit.EditValueChanged += TrackedEdit_EditValueChanged;
                }
                return false;
            });
        }

        private void TrackedEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            try
            {
                SetModified(sender as FrameworkElement);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The result a popup hands back to ShowPopup; a screen sets it to true when it ends with
        /// something done or chosen.
        /// </summary>
        public bool CasoResult { get; set; }

        /// <summary>
        /// When true (the default), cancelling a modified screen asks for confirmation first.
        /// </summary>
        public bool ConfirmOnCancel { get; set; }

        #endregion

        #region Save, cancel and close

        protected virtual bool Validate(WaitCursorHelper wait)
        {
            return true;
        }

        /// <summary>
        /// Saves the screen. closing is true when the save runs as part of a close, so the save
        /// must not close the screen itself.
        /// </summary>
        protected virtual bool DoSave(bool closing, WaitCursorHelper wait)
        {
            return true;
        }

        /// <summary>
        /// By default cancelling closes the screen.
        /// </summary>
        protected virtual bool DoCancel(WaitCursorHelper wait)
        {
            return Close(wait);
        }

        /// <summary>
        /// Escape cancels a popup; a screen docked in the main window ignores it.
        /// </summary>
        protected virtual void OnEscape(WaitCursorHelper wait)
        {
            if (IsPopup)
                Cancel(wait);
        }

        protected void Save(WaitCursorHelper wait)
        {
            Save(false, wait);
        }

        /// <summary>
        /// Validates and saves; false when the validation or the save failed.
        /// </summary>
        protected bool Save(bool closing, WaitCursorHelper wait)
        {
            if (!Validate(wait))
                return false;

            _Guardando = true;
            try
            {
                if (!DoSave(closing, wait))
                    return false;
            }
            finally
            {
                _Guardando = false;
            }

            IsModified = false;
            return true;
        }

        private bool _Guardando;

        protected void Cancel(WaitCursorHelper wait)
        {
            if (ConfirmOnCancel && IsModified && IsModificationControlEnabled)
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "Hay cambios sin guardar. ¿Desea descartarlos?", wait))
                    return;
            }

            if (DoCancel(wait))
                IsModified = false;
        }

        /// <summary>
        /// Runs the closing handlers (which may cancel), closes the container window when the
        /// screen owns it, and then runs the closed handlers.
        /// </summary>
        public virtual bool Close(WaitCursorHelper waitCursor)
        {
            CancelEventArgs e = new CancelEventArgs();
            OnClosing(this, e, waitCursor);
            if (e.Cancel)
                return false;

            CloseContainerWindow();
            OnClosed(this, EventArgs.Empty, waitCursor);
            return true;
        }

        public bool Close()
        {
            using (WaitCursorHelper wait = WaitCursor())
            {
                return Close(wait);
            }
        }

        /// <summary>
        /// True while the container window's own Closing event is being handled.
        /// </summary>
        protected bool ClosingContainerWindow { get; set; }

        /// <summary>
        /// Closes the window when it hosts this screen alone; a main window is asked to remove the
        /// screen instead, and stays open.
        /// </summary>
        protected void CloseContainerWindow()
        {
            if (ClosingContainerWindow || ContainerWindow == null)
                return;

            if (ContainerWindow is IPrincipal)
            {
                ((IPrincipal)ContainerWindow).CloseCasoUsoOnError(this);
                return;
            }

            ICasoUsoWindow casoUsoWindow = ContainerWindow as ICasoUsoWindow;
            if (casoUsoWindow == null)
                return;

            try
            {
                _closingByCode = true;
                casoUsoWindow.CloseCasoUsoOnError();
            }
            finally
            {
                _closingByCode = false;
            }
        }

        protected virtual void ContainerWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_closingByCode)
                return;

            try
            {
                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    ClosingContainerWindow = true;
                    OnClosing(sender, e, waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                ClosingContainerWindow = false;
            }
        }

        private void ContainerWindow_Closed(object sender, EventArgs e)
        {
            if (_closingByCode)
                return;

            try
            {
                using (WaitCursorHelper waitCursor = WaitCursor())
                {
                    OnClosed(sender, e, waitCursor);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// With unsaved changes it asks whether to save them: Yes saves (and a failed validation
        /// or save keeps the screen open), No discards them and Cancel keeps the screen open.
        /// </summary>
        protected virtual void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait)
        {
            if (Closing != null && !e.Cancel)
                Closing(this, e);

            if (e.Cancel || !IsModified || !IsModificationControlEnabled || _Guardando)
                return;

            MessageConfirmationResult res = MessageHandler.ShowConfirmationMessageCancel(ContainerWindow, "Hay cambios sin guardar. ¿Desea guardarlos?", wait, "Sí", "No");
            if (res == MessageConfirmationResult.Cancel)
            {
                e.Cancel = true;
                return;
            }

            if (res == MessageConfirmationResult.Yes && (!Validate(wait) || !DoSave(true, wait)))
            {
                e.Cancel = true;
                return;
            }

            IsModified = false;
        }

        protected virtual void OnClosed(object sender, EventArgs e, WaitCursorHelper wait)
        {
            if (Closed != null)
                Closed(this, EventArgs.Empty);

            if (DisposeContextOnClosed && _queryHelper != null)
            {
                _queryHelper.Dispose();
                _queryHelper = null;
            }
        }

        public void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Save(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Cancel(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key != System.Windows.Input.Key.Escape || e.Handled)
                return;

            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    OnEscape(wait);
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Helpers for the screens

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged on this screen with the name of each property that the
        /// expressions read from obj; obj may be the screen itself or one of its controls.
        /// </summary>
        public void RaisePropertyChanged<T>(T obj, params Expression<Func<T, object>>[] properties)
        {
            foreach (Expression<Func<T, object>> property in properties)
                RaisePropertyChanged(GetPropertyName(property));
        }

        internal static string GetPropertyName(LambdaExpression property)
        {
            System.Linq.Expressions.Expression body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            return ((MemberExpression)body).Member.Name;
        }

        /// <summary>
        /// Opens the application's selection window for T over this screen; null when nothing was
        /// chosen.
        /// </summary>
        protected EntitySelectionData<T> SelectEntity<T>(WaitCursorHelper wait) where T : ISTEntity, new()
        {
            return App.SelectEntity<T>(ContainerWindow, wait);
        }

        /// <summary>
        /// Removes the grid's focused item from list and marks the screen as modified when
        /// something was removed.
        /// </summary>
        protected T RemoveFromGrid<T>(GridControl grid, ICollection<T> list, bool useRemoveWithDelete = false) where T : class
        {
            T removed = grid.RemoveFromGrid(list, useRemoveWithDelete);
            if (removed != null)
                SetModified(grid);
            return removed;
        }

        public void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    ISessionManager session = ISessionManager;
                    e.Item.PrintGridPreview(ContainerWindow, session != null ? session.Sucursal : null, session != null ? session.Usuario : null, Titulo, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void ExportExcelGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                GridControlHelper.ExportGridToExcel(e.Item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void AddUnboundColumn_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                GridControlHelper.AddUnboundColumn(e.Item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        #region Grid views

        // A grid view is a saved layout of the screen's main grid, public or private to its user,
        // that the views combo of the screen applies.
        private LookUpEditBase _cmbView;
        private BarItem _bPublicView;
        private BarItem _bPrivateView;
        private BarItem _bNewView;
        private BarItem _bRemoveView;
        private CasoUsoGridView _selectedCasoUsoGridView;

        /// <summary>
        /// The screen's main grid, whose layout the views save and restore.
        /// </summary>
        protected GridControl MainGrid { get; private set; }

        public ObservableCollection<CasoUsoGridView> ListaObsCasoUsoGridView { get; set; }

        public CasoUsoGridView SelectedCasoUsoGridView
        {
            get { return _selectedCasoUsoGridView; }
            set
            {
                _selectedCasoUsoGridView = value;
                RaisePropertyChanged("SelectedCasoUsoGridView");
                EnableGridViewButtons();
            }
        }

        private string CasoUsoGridViewKey
        {
            get { return GetType().FullName; }
        }

        private long? IDUsuarioSesion
        {
            get
            {
                ISessionManager session = ISessionManager;
                return session != null && session.Usuario != null ? (long?)session.Usuario.ID : null;
            }
        }

        /// <summary>
        /// Sets the grid whose layout the views save and restore.
        /// </summary>
        public void SetManinGridForCasosUsoGridView(GridControl mainGrid)
        {
            MainGrid = mainGrid;
        }

        private void LoadCasoUsoGridViews()
        {
            long? idUsuario = IDUsuarioSesion;
            List<CasoUsoGridView> views = Facade.GetAllObject<CasoUsoGridView>(_QueryHelper)
                .Where(x => x.CasoUso == CasoUsoGridViewKey && (x.IDUsuario == null || x.IDUsuario == idUsuario))
                .OrderBy(x => x.Nombre)
                .ToList();

            if (ListaObsCasoUsoGridView == null)
                ListaObsCasoUsoGridView = new ObservableCollection<CasoUsoGridView>();
            ListaObsCasoUsoGridView.Clear();
            foreach (CasoUsoGridView view in views)
                ListaObsCasoUsoGridView.Add(view);
            RaisePropertyChanged("ListaObsCasoUsoGridView");
        }

        private void EnableGridViewButtons()
        {
            bool hasGrid = MainGrid != null;
            bool selected = hasGrid && SelectedCasoUsoGridView != null;
            if (_bNewView != null)
                _bNewView.IsEnabled = hasGrid;
            if (_bRemoveView != null)
                _bRemoveView.IsEnabled = selected;
            if (_bPublicView != null)
                _bPublicView.IsEnabled = selected && SelectedCasoUsoGridView.IDUsuario != null;
            if (_bPrivateView != null)
                _bPrivateView.IsEnabled = selected && SelectedCasoUsoGridView.IDUsuario == null;
        }

        private string SaveMainGridLayout()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                MainGrid.SaveLayoutToStream(ms);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private void RestoreMainGridLayout(string layout)
        {
            if (MainGrid == null || string.IsNullOrEmpty(layout))
                return;

            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
            {
                MainGrid.RestoreLayoutFromStream(ms);
            }
        }

        /// <summary>
        /// Saves the main grid's current layout as a new private view, under the name the user
        /// gives.
        /// </summary>
        public void NewView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (MainGrid == null)
                    return;

                using (WaitCursorHelper wait = WaitCursor())
                {
                    MessageInputPopup popup = new MessageInputPopup(Properties.Labels.ConsultasSQL_NewVistaTitle);
                    popup.AddTextField(Properties.Labels.ConsultasSQL_ViewName, null, true);
                    if (popup.ShowWindowDialog(wait) != true)
                        return;

                    string nombre = StringUtils.ToStringOrEmpty(popup.GetFieldValue(Properties.Labels.ConsultasSQL_ViewName)).Trim();
                    if (nombre.Length == 0)
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.ConsultasSQL_ViewNameEmpty, wait);
                        return;
                    }
                    if (ListaObsCasoUsoGridView != null && ListaObsCasoUsoGridView.Any(x => string.Equals(x.Nombre, nombre, StringComparison.OrdinalIgnoreCase)))
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, Properties.Labels.ConsultasSQL_ViewNameAlreadyExists, wait);
                        return;
                    }

                    CasoUsoGridView view = new CasoUsoGridView()
                    {
                        Nombre = nombre,
                        CasoUso = CasoUsoGridViewKey,
                        IDUsuario = IDUsuarioSesion,
                        Layout = SaveMainGridLayout()
                    };
                    Facade.SaveObject(view, _QueryHelper);

                    LoadCasoUsoGridViews();
                    SelectedCasoUsoGridView = ListaObsCasoUsoGridView.FirstOrDefault(x => x.ID == view.ID);
                    if (_cmbView != null)
                        _cmbView.SelectedItem = SelectedCasoUsoGridView;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void BRemoveView_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                CasoUsoGridView view = SelectedCasoUsoGridView;
                if (view == null)
                    return;

                using (WaitCursorHelper wait = WaitCursor())
                {
                    if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, Properties.Labels.ConsultasSQL_RemoveView + " '" + view.Nombre + "'?", wait))
                        return;

                    Facade.DeleteObject(view, _QueryHelper);
                    SelectedCasoUsoGridView = null;
                    LoadCasoUsoGridViews();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Applies the layout of the view chosen in the views combo to the main grid.
        /// </summary>
        public void CmbView_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                LookUpEditBase cmb = sender as LookUpEditBase ?? _cmbView;
                if (cmb == null)
                    return;

                SelectedCasoUsoGridView = cmb.SelectedItem as CasoUsoGridView;
                if (SelectedCasoUsoGridView != null)
                    RestoreMainGridLayout(SelectedCasoUsoGridView.Layout);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Makes the selected view public (seen by every user), with the grid's current layout.
        /// </summary>
        public void BPublicView_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveSelectedView(null);
        }

        /// <summary>
        /// Makes the selected view private to the session user, with the grid's current layout.
        /// </summary>
        public void BPrivateView_ItemClick(object sender, ItemClickEventArgs e)
        {
            SaveSelectedView(IDUsuarioSesion);
        }

        private void SaveSelectedView(long? idUsuario)
        {
            try
            {
                CasoUsoGridView view = SelectedCasoUsoGridView;
                if (view == null || MainGrid == null)
                    return;

                using (WaitCursor())
                {
                    view.IDUsuario = idUsuario;
                    view.Layout = SaveMainGridLayout();
                    Facade.SaveObject(view, _QueryHelper);
                    EnableGridViewButtons();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        public void BPublicView_Loaded(object sender, RoutedEventArgs e)
        {
            _bPublicView = sender as BarItem;
            EnableGridViewButtons();
        }

        public void BPrivateView_Loaded(object sender, RoutedEventArgs e)
        {
            _bPrivateView = sender as BarItem;
            EnableGridViewButtons();
        }

        public void BNewView_Loaded(object sender, RoutedEventArgs e)
        {
            _bNewView = sender as BarItem;
            EnableGridViewButtons();
        }

        public void BRemoveView_Loaded(object sender, RoutedEventArgs e)
        {
            _bRemoveView = sender as BarItem;
            EnableGridViewButtons();
        }

        /// <summary>
        /// The views combo is filled when it first loads.
        /// </summary>
        public void LookUpEditExtended_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_cmbView != null || DesignerProperties.GetIsInDesignMode(this))
                    return;

                _cmbView = sender as LookUpEditBase;
                if (_cmbView == null)
                    return;

                LoadCasoUsoGridViews();
                _cmbView.DisplayMember = "Nombre";
                _cmbView.ItemsSource = ListaObsCasoUsoGridView;
                EnableGridViewButtons();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
