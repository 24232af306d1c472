/*
 * A WPF user control that drives a basic maintenance screen: a DevExpress grid lists items and a
 * form of editors shows the current one, which the user can insert, edit, copy, delete or reload.
 * The handlers for the XAML parts' Loaded and Initialized events store references to the grid, the
 * validation container, the action bar, the toolbar links and the context buttons. UpdateControls
 * then uses those references to enable the parts according to State and the CanCreate, CanRemove
 * and CanCreateCopy flags. Loading, saving, deleting and most reactions go through
 * MantenimientoController, which must be assigned before State, Actual or any property
 * notification is touched, because each of them dereferences it. An edit starts from Browsing,
 * moves to Updating (DoSave) or Inserting (new or copy), and returns to Browsing through DoSave or
 * DoCancel.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Lógica de interacción para MtoBasicoControl.xaml
    /// </summary>
    public partial class MtoBasicoControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set from the live keyboard state when DoSave, DoCancel or Delete starts. While it is
        /// true, PreviewKeyDown skips its Enter-to-edit branch, and it is cleared at the end of
        /// each key press that handler processes.
        /// </summary>
        private bool isEnterPressedWhileDo = false;
        /// <summary>
        /// Width that column 0 of the list's container grid gets back when the expander reopens. It
        /// is overwritten with the column's actual width each time the expander collapses.
        /// </summary>
        private double ListExpanderLastWidth = 200;
        /// <summary>
        /// Backing value for InitialListHeight. Its default of 200 matches ListExpanderLastWidth,
        /// so the first reopen with no setter call restores 200.
        /// </summary>
        private double _InitialListWidth = 200;
        public MtoBasicoControl()
        {
            // Both lists exist before any handler runs, so ValidationContainer_Loaded can append
            // to FormControls and DXGrid_Loaded can iterate GridColumns without null checks. A
            // GridColumns value assigned later from XAML replaces this empty list.
            FormControls = new List<FrameworkElement>();
            GridColumns = new List<GridColumn>();
            InitializeComponent();
            // Assigned through the field and not through State, because the State setter calls
            // MantenimientoController, which is still null inside the constructor.
            _state = EditState.Browsing;
            IsChangingFocus = false;
            CanCreateCopy = false;
        }

        #region Dependency properties

        /// <summary>
        /// Stays null until the first DXGrid_Loaded and is never replaced afterwards. Several
        /// members test it before use.
        /// </summary>
        GridControl _DXGrid;

        /// <summary>
        /// Grid de DevExpress
        /// </summary>
        public GridControl Grid
        {
            // Returns null until the grid has loaded.
            get { return _DXGrid; }
        }

        #region ScreenTitle property

        private string _screenTitle;
        /// <summary>
        /// Título de la pantalla. Se puede set desde el XAML para cambiar su título
        /// sin tener que cambiar la propiedad MtoTitle
        /// </summary>
        public string ScreenTitle
        {
            get { return _screenTitle; }
            set
            {
                _screenTitle = value;
                // Every setter that notifies goes through NotifyPropertyChanged, which reads
                // MantenimientoController, so this property cannot be set from XAML before the
                // controller is assigned.
                NotifyPropertyChanged("ScreenTitle");
            }
        }
        #endregion

        #region GridColumns property

        /// <summary>
        /// Columnas que se mostrarán en el grid de la pantalla
        /// </summary>
        public List<GridColumn> GridColumns
        {
            // Read only once, in DXGrid_Loaded. Replacing or changing the list after the grid has
            // loaded does not change the grid's columns.
            get { return (List<GridColumn>)GetValue(GridColumnsProperty); }
            set { SetValue(GridColumnsProperty, value); }
        }

        /// <summary>
        /// Two-way by default, with a change callback that does nothing, so a new value has no
        /// immediate effect on the grid.
        /// </summary>
        public static readonly DependencyProperty GridColumnsProperty =
            DependencyProperty.Register("GridColumns", typeof(List<GridColumn>), typeof(MtoBasicoControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                       OnGridColumnsChanged));

        private static void OnGridColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Anchura máxima del ValidationContainer de la pantalla
        /// </summary>
        public double ContentMaxWidth { get; set; }

        /// <summary>
        /// Anchura del ValidationContainer de la pantalla
        /// </summary>
        public GridLength ContentWidth { get; set; }

        /// <summary>
        /// Esta propiedad es true mientras el MtoBasico está cambiando el renglón seleccionado del grid.
        /// </summary>
        public bool IsChangingFocus { get; set; }

        /// <summary>
        /// Esta propiedad es true si el MtoBasico se está refrescando su propia lista.
        /// </summary>
        public bool IsRefreshingSource { get; set; }

        /// <summary>
        /// Elemento del XAML que representa la parte superior
        /// de la pantalla, el título y la barra de herramientas
        /// </summary>
        public FrameworkElement TitleElement { get; private set; }

        /// <summary>
        /// El elemento para validar está definido en este contenedor.
        /// </summary>
        public FrameworkElement ValidationContainer => Content as FrameworkElement;

        /// <summary>
        /// Lista de los controles de la forma.
        /// </summary>
        public List<FrameworkElement> FormControls { get; set; }

        /// <summary>
        /// Controlador del mantenimiento
        /// </summary>
        public IMantenimientoBasico MantenimientoController { get; set; }

        #region Propiedades de la ventana de mantenimiento

        #region State property

        /// <summary>
        /// Estado actual de la ventana
        /// </summary>
        private EditState _state;
        /// <summary>
        /// The setter informs the controller through WindowStateChanged before raising
        /// PropertyChanged. It does not refresh buttons itself, so callers follow a state change
        /// with UpdateControls.
        /// </summary>
        public EditState State
        {
            get { return _state; }
            set
            {
                _state = value;
                MantenimientoController.WindowStateChanged(value);
                NotifyPropertyChanged("State");
            }
        }

        #endregion

        #region Actual property

        /// <summary>
        /// Elemento actualmente seleccionado en el grid o por mostrar en
        /// la ventana en caso de que no haya un elemento seleccionado aún.
        /// </summary>
        private object _actual;
        /// <summary>
        /// There is no equality check: every assignment, even of the same object or of null, calls
        /// ActualChanged on the controller and raises PropertyChanged.
        /// </summary>
        public object Actual
        {
            get { return _actual; }
            set
            {
                _actual = value;
                MantenimientoController.ActualChanged();
                NotifyPropertyChanged("Actual");
            }
        }

        #endregion

        #region ListItems property

        /// <summary>
        /// Lista de elementos que se pasa como fuente de datos al grid
        /// </summary>
        private IList _ListItems;
        /// <summary>
        /// Setting the list only raises the notification. The grid's ItemsSource is assigned
        /// separately, in DXGrid_Loaded and RefreshSource.
        /// </summary>
        public IList ListItems
        {
            get { return _ListItems; }
            set
            {
                _ListItems = value;
                NotifyPropertyChanged("ListItems");
            }
        }

        #endregion

        /// <summary>
        /// Copied to the grid once, when it first loads.
        /// </summary>
        public bool AutoExpandAllGroups { get; set; }

        /// <summary>
        /// A plain flag. Changing it directly leaves the buttons as they are until the next
        /// UpdateControls, whereas SetCanCreate refreshes them at once.
        /// </summary>
        public bool CanCreate { get; set; }

        public bool CanRemove { get; set; }

        private bool _canCreateCopy;
        /// <summary>
        /// Reads true only when both the stored flag and CanCreate are true. For example, after
        /// CanCreateCopy = true with CanCreate = false, it reads false.
        /// </summary>
        public bool CanCreateCopy
        {
            get { return _canCreateCopy && CanCreate; }
            set { _canCreateCopy = value; }
        }
        #endregion

        #endregion

        #region Reflection

        /// <summary>
        /// Reads the DevExpress validation flag on Content, which ValidationContainer_Loaded marks
        /// as a validation container. Bindings re-read it because UpdateControls,
        /// ValidationContainer_Loaded and InputModified raise its change notification.
        /// </summary>
        public bool HasValidationErrors
        {
            get
            {
                return DevExpress.Xpf.Editors.ValidationService.GetHasValidationError(ValidationContainer);
            }
        }

        /// <summary>
        /// Checks the grid captured by ValidationContainer_Loaded rather than Content. It returns
        /// true while that grid has not loaded yet.
        /// </summary>
        public bool Validate()
        {
            if (_GridContainer != null)
                return !DevExpress.Xpf.Editors.ValidationService.GetHasValidationError(_GridContainer);
            else return true;
        }

        /// <summary>
        /// Retorna el objeto actualmente seleccionado en el grid
        /// </summary>
        /// <returns></returns>
        public object GetFocusedObject()
        {
            // Returns null when the grid has not loaded or no row is focused (InvalidRowHandle).
            if (_DXGrid != null)
                if (_DXGrid.View.FocusedRowHandle != GridControl.InvalidRowHandle)
                    return _DXGrid.GetRow(_DXGrid.View.FocusedRowHandle);

            return null;
        }

        public void UpdateControls()
        {
            // Nothing happens until the grid and all seven toolbar links have loaded. An earlier
            // call, such as the one from ValidationContainer_Loaded before the bar links exist,
            // has no effect, so a later call is needed to apply the state.
            if (_DXGrid != null &&
                _ButtonNew != null &&
                _ButtonCreateCopy != null &&
                _ButtonEdit != null &&
                _ButtonRemove != null &&
                _ButtonUp != null &&
                _ButtonDown != null &&
                _ButtonRefresh != null)
            {
                // Grid and toolbar are usable only while browsing, so the selection cannot move
                // while an insert or update is open.
                bool canEdit = State == EditState.Browsing;
                bool hasRow = _DXGrid.GetFocusedRow() != null;

                _DXGrid.IsEnabled = canEdit;

                // The toolbar links are switched only once the bar container itself has loaded.
                if (_ActionsBar != null)
                {
                    _ButtonNew.IsEnabled = canEdit && CanCreate;
                    _ButtonCreateCopy.IsEnabled = canEdit && CanCreateCopy;
                    // Edit needs a focused row; Remove also needs CanRemove. For example, browsing
                    // with a focused row and CanRemove false enables Edit but not Remove.
                    _ButtonEdit.IsEnabled = canEdit & hasRow;
                    _ButtonRemove.IsEnabled = canEdit & hasRow && CanRemove;
                    _ButtonUp.IsEnabled = canEdit;
                    _ButtonDown.IsEnabled = canEdit;
                    _ButtonRefresh.IsEnabled = canEdit;
                }

                // Context items are switched only when all five have initialized. This method
                // disables the context remove item in every state.
                if (_CButtonNew != null && _CButtonEdit != null && _CButtonRemove != null && _CButtonReferesh != null && _CButtonCreateCopy != null)
                {
                    _CButtonNew.IsEnabled = canEdit && CanCreate;
                    _CButtonCreateCopy.IsEnabled = canEdit && CanCreateCopy;
                    _CButtonEdit.IsEnabled = canEdit & hasRow;
                    _CButtonRemove.IsEnabled = false;
                    _CButtonReferesh.IsEnabled = canEdit;

                }

                // Each form element that is a Control is made editable exactly when State is not
                // Browsing, through the controller's EnableControl. Elements that are not Controls
                // are skipped.
                UIHelper.EnableControls(FormControls, c =>
                 {

                     if (!(c is Control))
                     {
                         return false;
                     }

                     EnableControl(c as Control, State != EditState.Browsing);
                     return false;
                 });

                // The controller's own UpdateControls runs after the base buttons are set, and
                // HasValidationErrors is re-announced because editors may have changed enabled
                // state.
                MantenimientoController.UpdateControls();
                NotifyPropertyChanged("HasValidationErrors");
            }
        }

        /// <summary>
        /// Each setter below stores the flag and refreshes the controls in one call.
        /// </summary>
        public void SetCanRemove(bool canRemove)
        {
            CanRemove = canRemove;
            UpdateControls();
        }

        public void SetCanCreate(bool canCreate)
        {
            CanCreate = canCreate;
            UpdateControls();
        }

        public void SetCanCreateCopy(bool canCreateCopy)
        {
            CanCreateCopy = canCreateCopy;
            UpdateControls();
        }
        /// <summary>
        /// Delegates to the controller so it decides how each control is enabled or disabled.
        /// </summary>
        private void EnableControl(Control c, bool b)
        {
            MantenimientoController.EnableControl(c, b);
        }

        /// <summary>
        /// Reuses the edit click path with null arguments, so the same gates apply: the Edit link
        /// must be enabled and a row focused.
        /// </summary>
        public void EditSelectedItem()
        {
            bEdit_ItemClick(null, null);
        }

        /// <summary>
        /// Raises the Actual notification without calling the controller's ActualChanged.
        /// </summary>
        public void RaiseActualChanged()
        {
            NotifyPropertyChanged("Actual");
        }


        public void RefreshSource(WaitCursorHelper wait)
        {
            // The reload runs inside GridControlHelper.HandleSearch with the caller's wait cursor.
            // IsRefreshingSource is true for its whole duration and is reset in finally, even if
            // loading throws.
            GridControlHelper.HandleSearch(Grid, wait, delegate (WaitCursorHelper waitCursor)
            {
                try
                {
                    IsRefreshingSource = true;
                    // The query context is recreated and the controller reinitialized before the
                    // list is fetched, so GetItemsList reads from the new context.
                    MantenimientoController._QueryHelper.ReCreateContext();
                    MantenimientoController.ReInitializeMto();
                    // The focused handle is saved before the list is replaced, so focus can return
                    // to the same position afterwards.
                    int fhandle = _DXGrid.View.FocusedRowHandle;

                    ListItems = MantenimientoController.GetItemsList();
                    // With an empty result, Actual keeps its previous value; otherwise it becomes
                    // the first item.
                    if (ListItems.Count > 0)
                        Actual = ListItems[0];


                    _DXGrid.ItemsSource = ListItems;

                    // Switching to a different handle and then back makes the focused handle
                    // actually change, so the focus-change handler runs again even when the saved
                    // handle equals the current one. For example, a saved handle of 3 goes to -1
                    // and back to 3, and row 3 is whatever item now sits there in the reloaded
                    // list.
                    _DXGrid.View.FocusedRowHandle = -1;
                    _DXGrid.View.FocusedRowHandle = fhandle;
                }
                finally
                {
                    IsRefreshingSource = false;
                }
            }, null);
        }

        #endregion

        /// <summary>
        /// Raised once, after the first successful grid setup, with the grid as sender.
        /// </summary>
        public event EventHandler GridLoaded;
     

        /// <summary>
        /// Cambia a modo edición o guarda el elemento actual según el estado de la ventana
        /// </summary>
        /// <returns></returns>
        public bool DoSave(WaitCursorHelper wait)
        {
            // Records whether Return is held down so PreviewKeyDown can tell that this Enter
            // already triggered an action.
            isEnterPressedWhileDo = Keyboard.IsKeyDown(Key.Return);
            switch (State)
            {
                case EditState.Browsing:
                    // From Browsing, the screen enters Updating and starts nullable tracking on
                    // the current entity before focus moves to the first enabled editor.
                    State = EditState.Updating;
                    (Actual as ISTEntity).StartNulleableTracking();
                    UIHelper.FocusFirstEnabledControl(FormControls);
                    break;
                // From Updating, the entity is saved through the controller, then the list is
                // reloaded from the source, which also resets Actual and restores the focused row.
                case EditState.Updating:
                    MantenimientoController.SaveISTEntity(Actual as ISTEntity, wait);
                    RefreshSource(wait);
                    State = EditState.Browsing;
                    break;
                case EditState.Inserting:
                    MantenimientoController.SaveISTEntity(Actual as ISTEntity, wait);
                    RefreshSource(wait);
                    // IList.Add returns the new item's list index, which is converted to a grid
                    // row handle and focused.
                    int rowhandle = _DXGrid.GetRowHandleByListIndex(ListItems.Add(Actual));
                    _DXGrid.View.FocusedRowHandle = rowhandle;
                    State = EditState.Browsing;
                    break;
            }

            // Runs after every branch, and the method always returns true.
            UpdateControls();
            return true;
        }

        /// <summary>
        /// Llamar este método una vez que la información no se quiera guardar
        /// </summary>
        public bool DoCancel(WaitCursorHelper wait)
        {
            // Same Enter bookkeeping as in DoSave.
            isEnterPressedWhileDo = Keyboard.IsKeyDown(Key.Return);
            switch (State)
            {
                // There is nothing to cancel while browsing, so false is returned and no state
                // changes.
                case EditState.Browsing:
                    return false;
                // For an update, nullable tracking stops and the list is reloaded, which replaces
                // the edited object shown in the grid with the stored data.
                case EditState.Updating:
                    (Actual as ISTEntity).StopNulleableTracking();
                    RefreshSource(wait);
                    break;
                // For an insert, the new item is taken out of the list and, when it tracks
                // changes, marked unchanged and detached from tracking.
                case EditState.Inserting:
                    ListItems.Remove(Actual);
                    if (Actual is IObjectWithChangeTracker)
                    {
                        (Actual as IObjectWithChangeTracker).MarkAsUnchanged();
                        (Actual as IObjectWithChangeTracker).StopTracking();
                    }
                    break;
            }

            // Both edit paths end in Browsing, with Actual taken from the focused row (null if
            // none).
            State = EditState.Browsing;
            Actual = GetFocusedObject();

            UpdateControls();
            MantenimientoController.RowSelected();
            return true;
        }


        /// <summary>
        /// Elimnar el renglon seleccionado del grid
        /// </summary>
        /// <param name="wait"></param>
        public void Delete(WaitCursorHelper wait)
        {
            // The confirmation dialog is shown only when there is a current item. Its owner is the
            // controller cast to Window, which is null when the controller is not a Window.
            if (Actual != null &&
                    MessageHandler.ShowConfirmDeleteMessage(MantenimientoController as Window, Actual as ISTEntity, wait))
            {
                isEnterPressedWhileDo = Keyboard.IsKeyDown(Key.Return);
                // Actual is checked again after the dialog, in case the modal loop changed it.
                if (Actual == null)
                    return;

                // The entity is deleted through the controller first and only then removed from
                // the list the grid shows.
                MantenimientoController.DeleteISTEntity(Actual as ISTEntity, wait);
                ListItems.Remove(Actual);

                // If removal leaves no focused row, focus moves to the last row.
                if (_DXGrid.GetFocusedRow() == null)
                    _DXGrid.View.MoveLastRow();

                // With rows left, the controller reacts to the new selection; with an empty list,
                // UpdateControls disables Edit and Remove.
                if (ListItems.Count > 0)
                    MantenimientoController.RowSelected();
                else
                    UpdateControls();
            }
        }

        #region Control

        private void BtnAccept_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // PreviewKeyDown reads this button's IsEnabled to decide whether Enter should
                // accept the form.
                BtnAccept = sender as Button;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        Button BtnAccept;

        /// <summary>
        /// Evento para carga del grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DXGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setup runs only the first time, because Loaded can fire again when the control
                // re-enters the visual tree and columns would otherwise be added twice.
                if (_DXGrid == null)
                {
                    if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                    _DXGrid = (GridControl)sender;
                    // The serialization ID includes the controller's entity type name, so each
                    // entity type gets its own layout ID. For example, type Foo gives
                    // "GridMtoBasicoFoo".
                    DevExpress.Xpf.Core.Serialization.DXSerializer.SetSerializationID(_DXGrid, "GridMtoBasico" + MantenimientoController.SelectionEntityType.Name);
                    _DXGrid.AutoExpandAllGroups = AutoExpandAllGroups;
                    foreach (GridColumn gridColumn in GridColumns)
                    {
                        // Every configured column is made editable before being added; the helper
                        // on the next step then restyles the editable columns.
                        gridColumn.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                        _DXGrid.Columns.Add(gridColumn);
                    }
                    GridControlHelper.ReloadTableViewEditableColumnsStyle(_DXGrid);
                    // The list is fetched and bound once here; later reloads go through
                    // RefreshSource.
                    ListItems = MantenimientoController.GetItemsList();
                    _DXGrid.ItemsSource = ListItems;

                    GridLoaded?.Invoke(sender, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// The grid that hosts the form, captured on Loaded. Validate and the FormControls scan use
        /// it.
        /// </summary>
        Grid _GridContainer;

        /// <summary>
        /// Cargar el contenedor para validación de la pantalla
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidationContainer_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {

                    _GridContainer = (Grid)sender;
                    // Only when ContentMaxWidth is non-zero is the second column of the content
                    // grid replaced with ContentWidth capped at ContentMaxWidth. This requires the
                    // content grid to have at least two columns.
                    if (ContentMaxWidth != 0)
                    {
                        if(Content is Grid) ((Grid)Content).ColumnDefinitions[1] = new ColumnDefinition { Width = ContentWidth, MaxWidth = ContentMaxWidth };

                    }
                    // Content, not the sender, is marked as the validation container, which is
                    // what HasValidationErrors reads.
                    DevExpress.Xpf.Editors.ValidationService.SetIsValidationContainer(ValidationContainer, true);
                    NotifyPropertyChanged("HasValidationErrors");


                    // Walks the container's visual tree and appends each element whose
                    // IsFormControl attached property is true. The list is not cleared before
                    // appending.
                    UIHelper.IterateFrameworkElementsInVisual(_GridContainer, c =>
                    {
                        if (GetIsFormControl(c))
                            FormControls.Add(c);

                        return false;
                    });
                    // Applies the current state to the newly collected form controls. This has no
                    // effect until the grid and toolbar links have loaded.
                    UpdateControls();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion

        /// <summary>
        /// UpdateControls sets toolbar links only once this is set, and the Enter-to-edit branch in
        /// PreviewKeyDown also requires it to be enabled.
        /// </summary>
        BarContainerControl _ActionsBar;

        /// <summary>
        /// Carga de la barra de acciones
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionsBar_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {

                    _ActionsBar = (BarContainerControl)sender;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Carga del elemento superior de la ventana
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_Initialized(object sender, EventArgs e)
        {
            try
            {
                // Exposes the title and toolbar area to code outside the control.
                TitleElement = sender as FrameworkElement;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The context-menu buttons below are captured when they initialize. UpdateControls keeps
        /// their enabled state in step with State afterwards.
        /// </summary>
        BarButtonItem _CButtonNew;
        /// <summary>
        /// Carga del botón de agregar los elementos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cNew_Initialized(object sender, EventArgs e)
        {
            try
            {
                _CButtonNew = sender as BarButtonItem;
                // Uses CanCreate as it is at initialization; UpdateControls corrects the value
                // later.
                _CButtonNew.IsEnabled = CanCreate;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        BarButtonItem _CButtonEdit;
        /// <summary>
        /// Carga del botón de editar los elementos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cEdit_Initialized(object sender, EventArgs e)
        {
            try
            {
                _CButtonEdit = sender as BarButtonItem;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        BarButtonItem _CButtonRemove;
        /// <summary>
        /// Carga del botón de remover los elementos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cRemove_Initialized(object sender, EventArgs e)
        {
            try
            {
                _CButtonRemove = sender as BarButtonItem;
                _CButtonRemove.IsEnabled = CanRemove;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        BarButtonItem _CButtonCreateCopy;
        /// <summary>
        /// Carga del botón de crear copia de los elementos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cCreateCopy_Initialized(object sender, EventArgs e)
        {
            try
            {
                _CButtonCreateCopy = sender as BarButtonItem;
                // Visibility, not enabled state, follows CanCreateCopy. UpdateControls never
                // touches visibility, so SetCanCreateCopy after initialization does not show or
                // hide this item.
                _CButtonCreateCopy.IsVisible = CanCreateCopy;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        BarButtonItem _CButtonReferesh;
        /// <summary>
        /// Carga del botón de actualizar los controles del renglón del grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cRefresh_Initialized(object sender, EventArgs e)
        {
            try
            {
                _CButtonReferesh = sender as BarButtonItem;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Evento click en botón cerrar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close, Accept and Cancel delegate to the controller; any exception goes to
                // ExceptionHandler instead of propagating.
                MantenimientoController.Close_Click(sender, e);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en botón aceptar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MantenimientoController.Save_Click(sender, e);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en botón Cancelar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MantenimientoController.Cancel_Click(sender, e);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item agregar, boton nuevo (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (MantenimientoController.WaitCursor())
                {
                    // The toolbar link's enabled state gates the action, so context-menu and
                    // keyboard routes obey the same rules as the toolbar.
                    if (_ButtonNew != null && _ButtonNew.IsEnabled)
                    {
                        // State is set before Actual, so the controller already knows about
                        // Inserting when ActualChanged runs.
                        State = EditState.Inserting;

                        Actual = MantenimientoController.NewItem();

                        // Controls are refreshed before focusing because focus can only land on
                        // editors that UpdateControls has just enabled.
                        UpdateControls();
                        UIHelper.FocusFirstEnabledControl(FormControls);
                        MantenimientoController.BarNewItemClicked();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bCreateCopy_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Does nothing when there is no current item.
                if (Actual == null)
                    return;
                using (MantenimientoController.WaitCursor())
                {
                    // The copy link must also be visible, since its visibility is fixed from
                    // CanCreateCopy when it loads.
                    if (_ButtonCreateCopy != null && _ButtonCreateCopy.IsEnabled && _ButtonCreateCopy.IsVisible)
                    {
                        State = EditState.Inserting;

                        Actual = MantenimientoController.NewItemCopy();

                        UpdateControls();
                        UIHelper.FocusFirstEnabledControl(FormControls);
                        MantenimientoController.BarNewItemClicked();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item editar en el grid (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                if (_ButtonEdit != null && _ButtonEdit.IsEnabled)
                {
                    // With no focused row, the buttons are refreshed so Edit shows as disabled,
                    // and no edit starts.
                    if (_DXGrid.GetFocusedRow() == null)
                    {
                        UpdateControls();
                        return;
                    }

                    using (WaitCursorHelper wait = MantenimientoController.WaitCursor())
                    {
                        // Called only while browsing (the Edit link is disabled otherwise), so
                        // DoSave switches to Updating instead of saving.
                        DoSave(wait);
                        MantenimientoController.BarEditItemClicked();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item eliminar (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bRemove_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = MantenimientoController.WaitCursor())
                {
                    if (_ButtonRemove != null && _ButtonRemove.IsEnabled)
                    {
                        // Same guard as Edit: without a focused row, only the buttons are
                        // refreshed.
                        if (_DXGrid.GetFocusedRow() == null)
                        {
                            UpdateControls();
                            return;
                        }

                        Delete(wait);
                        MantenimientoController.BarDeleteItemClicked();
                    }
                }
                e.Handled = false;

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item actualizar (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = MantenimientoController.WaitCursor())
                {
                    // Reloads only when the toolbar Refresh link is enabled, which means only
                    // while browsing.
                    if (_ButtonRefresh != null && _ButtonRefresh.IsEnabled)
                        RefreshSource(wait);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item imprimir (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void PrintPreviewGrid_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Uses a wait cursor on this control rather than the controller's. The report gets
                // the session's branch, the user and the controller's title.
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    GridControlHelper.PrintGridPreview(e.Item, MantenimientoController.ContainerWindow, MantenimientoController.ISessionManager.Sucursal, MantenimientoController.ISessionManager.Usuario, MantenimientoController.Titulo, wait, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item exportar a excel (XAML)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExportExcelGrid_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                // Exports the grid tied to the clicked bar item.
                GridControlHelper.ExportGridToExcel(e.Item);

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click en item agregar columna
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddUnboundColumn_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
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


        /// <summary>
        /// Toolbar links set by BarButtonItemLink_Loaded according to their XAML names.
        /// UpdateControls does nothing until all seven are set.
        /// </summary>
        BarItemLinkBase _ButtonNew;
        BarItemLinkBase _ButtonEdit;
        BarItemLinkBase _ButtonRemove;
        BarItemLinkBase _ButtonUp;
        BarItemLinkBase _ButtonDown;
        BarItemLinkBase _ButtonRefresh;
        BarItemLinkBase _ButtonCreateCopy;

        /// <summary>
        /// Carga de los Botones de la barra de herramientass
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarButtonItemLink_Loaded(object sender, RoutedEventArgs e)
        {
            // The direct cast throws for a sender of another type, so the null check below covers
            // only a null sender.
            BarItemLinkBase barItem = (BarItemLinkBase)sender;
            if (barItem != null)
            {
                switch (barItem.Name)
                {
                    case "blNew":
                        _ButtonNew = barItem;
                        // New and Remove take their enabled state from the flags immediately;
                        // UpdateControls refines it later.
                        _ButtonNew.IsEnabled = CanCreate;
                        break;
                    case "blEdit":
                        _ButtonEdit = barItem;
                        break;
                    case "blRemove":
                        _ButtonRemove = barItem;
                        _ButtonRemove.IsEnabled = CanRemove;
                        break;
                    case "blUp":
                        _ButtonUp = barItem;
                        break;
                    case "blDown":
                        _ButtonDown = barItem;
                        break;
                    case "blRefresh":
                        _ButtonRefresh = barItem;
                        break;
                    case "blCreateCopy":
                        _ButtonCreateCopy = barItem;
                        // As with the context item, visibility is fixed here from CanCreateCopy.
                        _ButtonCreateCopy.IsVisible = CanCreateCopy;
                        break;
                    default:
                        // Any other link wired to this handler throws. The method has no
                        // try/catch, so the exception leaves the Loaded event.
                        throw new ErrorDeProgramacionException(StringUtils.FormatString("No se definió el case para el item {0}", barItem.Name));
                }
            }
        }

        /// <summary>
        /// Evento Cambiar renglon en el grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DXGridView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
                // IsChangingFocus stays true for the whole handler and is reset in finally,
                // including on the early return for a null item.
                IsChangingFocus = true;
                using (MantenimientoController.WaitCursor())
                {
                    
                    // Focus changes to the invalid handle are ignored, so Actual keeps its value.
                    if (_DXGrid != null && e.RowData.RowHandle.Value != GridControl.InvalidRowHandle)
                    {
                        
                        // The item is read from the view's data control CurrentItem rather than
                        // from the event's row handle.
                        object newSelected = _DXGrid.GetTableView().DataControl.CurrentItem;
                        if (newSelected == null)
                            return;

                        // Actual, then the controls, then the controller's RowSelected, in that
                        // order, so the controller sees the new item and the updated buttons.
                        Actual = newSelected;

                        UpdateControls();
                        MantenimientoController.RowSelected();

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
            finally
            {
                IsChangingFocus = false;
            }
        }

        /// <summary>
        /// Evento doble click en el renglon del grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DXGridView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_DXGrid != null)
                {

                    // Double-clicking a row goes through the edit click path, with its checks on
                    // the Edit link and the focused row.
                    if (_DXGrid.View.DataControl.CurrentItem != null)
                        bEdit_ItemClick(sender, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }


        /// <summary>
        /// Evento presionar teclas para el mantenimiento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MtoBasicoCtrl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // While browsing, with the action bar enabled and no pending Enter flag, Return
                // opens the focused row for editing.
                if (_DXGrid != null && _ActionsBar != null && _ActionsBar.IsEnabled && State == EditState.Browsing && e.Key == Key.Return && !isEnterPressedWhileDo)
                {
                    object row = _DXGrid.GetFocusedRow();
                    if (row != null)
                    {
                        using (WaitCursorHelper waitCursor = new WaitCursorHelper(this))
                        {
                            bEdit_ItemClick(sender, null);
                        }
                    }
                }
                else if (e.Key == Key.Return && BtnAccept.IsEnabled)
                {
                    using (WaitCursorHelper waitCursor = new WaitCursorHelper(this))
                    {
                        // Finds the form control that holds keyboard focus; it is null when focus
                        // is elsewhere, and then the form is accepted directly.
                        FrameworkElement FormControlContainer = FormControls.FirstOrDefault(x => x.IsKeyboardFocusWithin);
                        // These checks run in order and the first match wins. A RichTextBox keeps
                        // Enter for itself.
                        if (FormControlContainer is RichTextBox)
                            return;
                        // An entity selector runs its code search and then the form is accepted. A
                        // combo box closes its popup and is then accepted.
                        if (FormControlContainer is EntitySelectionEdit)
                            (FormControlContainer as EntitySelectionEdit).SearchCode(waitCursor);
                        else if (FormControlContainer is DevExpress.Xpf.Editors.ComboBoxEdit)
                            (FormControlContainer as DevExpress.Xpf.Editors.ComboBoxEdit).ClosePopup();
                        else if (FormControlContainer is DevExpress.Xpf.Editors.TextEdit && e.KeyboardDevice.Modifiers != ModifierKeys.Control)
                        {
                            // A text editor that accepts Return keeps plain Enter for a new line.
                            // With Ctrl held, this branch is not taken, so Ctrl+Enter accepts the
                            // form.
                            if ((FormControlContainer as DevExpress.Xpf.Editors.TextEdit).AcceptsReturn)
                                return;
                        }
                        else if (FormControlContainer is GridControl)
                        {
                            return;
                        }

                        // Focus moves to the next element before accepting, so an editor that
                        // pushes its value on losing focus does so before the save runs.
                        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        Accept_Click(BtnAccept, e);
                    }
                }
                // Cleared after every key handled here, so the flag can block at most the next
                // Enter-to-edit check.
                if (isEnterPressedWhileDo)
                    isEnterPressedWhileDo = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// The getter returns the stored list width. The setter also resets the width the expander
        /// restores, so the next reopen uses the new value.
        /// </summary>
        public double InitialListHeight
        {
            get { return _InitialListWidth; }
            set { _InitialListWidth = value; ListExpanderLastWidth = value; }
        }

        /// <summary>
        /// Evento expandir el panel lateral de la ventana
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MtoBasicoCtrlList_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The column sizes belong to the nearest ancestor Grid of the expander.
                Expander listExpander = sender as Expander;
                Grid containerGrid = CommonsUIHelper.FindAncestor<Grid>(listExpander);
                // On expanding, column 0 returns to the remembered width. On collapsing, its
                // actual width is remembered first and then it shrinks to 25. For example, a list
                // dragged to 320 collapses to 25 and reopens at 320.
                if (listExpander.IsExpanded)
                    containerGrid.ColumnDefinitions[0].Width = new GridLength(ListExpanderLastWidth);
                else
                {
                    ListExpanderLastWidth = containerGrid.ColumnDefinitions[0].ActualWidth;
                    containerGrid.ColumnDefinitions[0].Width = new GridLength(25);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #region Items del menú contextual

        /// <summary>
        /// Evento click item new en menú contextual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextNew_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                bNew_ItemClick(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click item Crear copia en menú contextual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextCreateCopy_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                bCreateCopy_ItemClick(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click item edit en menú contextual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The row under the context menu comes from the grid menu's info and is focused
                // before editing, so the action applies to the right-clicked row and not to the
                // previously focused one. The cast assumes the view is a TableView.
                GridCellMenuInfo info = (((TableView)_DXGrid.View).GridMenu).MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    int rowHandle = info.Row.RowHandle.Value;
                    _DXGrid.View.FocusedRowHandle = rowHandle;
                    bEdit_ItemClick(sender, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click item Delete en menú contextual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Same targeting as for the context Edit item, then the normal remove path runs
                // with its confirmation.
                GridCellMenuInfo info = (((TableView)_DXGrid.View).GridMenu).MenuInfo as GridCellMenuInfo;
                if (info != null && info.Row != null)
                {
                    int rowHandle = info.Row.RowHandle.Value;
                    _DXGrid.View.FocusedRowHandle = rowHandle;
                    bRemove_ItemClick(sender, e);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Evento click item Refrescar en menú contextual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                bRefresh_ItemClick(sender, e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }
        #endregion

        #region Propiedad AttachedProperty y eventos

        /// <summary>
        /// Evento notificador de cambio de modificacion
        /// </summary>
        public void InputModified()
        {
            // Editors call this after changes so bindings re-read HasValidationErrors.
            NotifyPropertyChanged("HasValidationErrors");
        }

        /// <summary>
        /// filtro IsFormControl
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static bool GetIsFormControl(DependencyObject d)
        {
            // Attached flag, false by default, that ValidationContainer_Loaded uses to decide
            // which elements become FormControls.
            return ((bool)d.GetValue(IsFormControlProperty));
        }
        public static void SetIsFormControl(DependencyObject d, bool value)
        {
            d.SetValue(IsFormControlProperty, value);
        }
        /// <summary>
        /// Attached Property de IsFormControl
        /// </summary>
        public static readonly DependencyProperty IsFormControlProperty =
            DependencyProperty.RegisterAttached("IsFormControl", typeof(bool), typeof(MtoBasicoControl),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.None, OnIsFormControlChanged));

        private static void OnIsFormControlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            // The controller's IsModified is saved before listeners run and restored after, so
            // reactions to a notification cannot change the form's modified flag. This makes every
            // notification require a controller.
            bool isModifiedTemp = MantenimientoController.IsModified;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            MantenimientoController.IsModified = isModifiedTemp;
        }

    }
}
