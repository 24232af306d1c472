/*
 * Keeps at most one selection window per SelectionType in static slots and hands it out again on
 * each request instead of building a new one. The first request for a mode creates the instance
 * through the type's non-public (IIPointApp, SelectionType) constructor. Every request, for a new
 * or cached instance, resets the filter and grid data, and in Multiple mode also the selected
 * items. A normal close is cancelled and only hides the container window. A forced close,
 * triggered when the application's main window closes, clears the static slot so the next request
 * builds a new instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.BaseWindows
{
    public class SingletonEntitySelectionWindow<T, TSelectionW> : EntitySelectionWindow<T>
        where T : ISTEntity, new()
        where TSelectionW : EntitySelectionWindow<T>
    {
        #region Instancias
        /// <summary>
        /// One cached instance per selection mode; null until first requested or after a forced
        /// close removes it.
        /// </summary>
        protected static TSelectionW InstanceNoneSelection;
        protected static TSelectionW InstanceSingleSelection;
        protected static TSelectionW InstanceMultipleSelection;

        /// <summary>
        /// Set only by AppClosed; it switches OnClosing and Close from hiding the window to really
        /// closing it.
        /// </summary>
        protected bool ForceClose = false;
        /// <summary>
        /// Row count above which HideContainerWindow empties the grid before hiding; subclasses may
        /// override it.
        /// </summary>
        protected virtual int MaxGridItemsCountOnClose { get { return 2000; } }
        #endregion Instancias

        #region MultiSelection
        /// <summary>
        /// Llamado desde el MainControlHandler
        /// </summary>
        public static void ClearMultiSelection()
        {
            // Does nothing if the multiple-selection instance was never created or was removed by
            // a forced close.
            if (InstanceMultipleSelection != null)
                InstanceMultipleSelection.ClearFilteredItems();
        }

        #endregion MultiSelection

        #region Public static constructor variations
        public static TSelectionW GetSingle(IIPointApp app, WaitCursorHelper wait, bool filterOnLoad = false)
        {
            return GetInstance(app, SelectionType.Single, wait, filterOnLoad);
        }
        public static TSelectionW GetMulti(IIPointApp app, WaitCursorHelper wait, bool filterOnLoad = false)
        {
            return GetInstance(app, SelectionType.Multiple, wait, filterOnLoad);
        }
        #endregion

        #region None selection constructor variation
        public static TSelectionW GetNone(IIPointApp app, WaitCursorHelper wait, bool filterOnLoad = false)
        {
            return GetInstance(app, SelectionType.None, wait, filterOnLoad);
        }
        #endregion None selection constructor variation

        #region GetInstance
        /// <summary>
        /// Takes the static slot by ref so that a newly created instance is stored in it for later
        /// calls.
        /// </summary>
        private static TSelectionW GetInstance(ref TSelectionW instance, IIPointApp app, SelectionType mode, WaitCursorHelper wait, bool filterOnLoad)
        {
            if (instance == null)
            {
                // Se llama al constructor privado
                ConstructorInfo ctor = typeof(TSelectionW).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IIPointApp), typeof(SelectionType) }, null);
                // When no non-public constructor matches, the public lookup only decides which
                // error message is thrown; creation never goes through a public constructor.
                if (ctor == null)
                {
                    ctor = typeof(TSelectionW).GetConstructor(new[] { typeof(IIPointApp), typeof(SelectionType) });
                    if (ctor != null)
                    {
                        throw new ErrorDeProgramacionException("Existe el constructor pero es público. Poner el constructor Protected");
                    }
                    else
                    {
                        throw new ErrorDeProgramacionException("No existe el constructor");
                    }
                }
                instance = (TSelectionW)ctor.Invoke(new object[] { app, mode });
                // The initial search runs only when the instance is first created, not when a
                // cached one is returned.
                if (filterOnLoad)
                    instance.ExecuteSearch(null, false);
            }

            // These resets run on every request, so a reused window starts with no filter;
            // selected items are kept except in Multiple mode.
            if (mode == SelectionType.Multiple)
                instance.ClearSelectedItems();

            instance.ClearFilter();
            instance.RefreshGridData();
            return instance;
        }
        #endregion GetInstance

        /// <summary>
        /// Se llama desde el MainControlHandler cuando se está activando el principal
        /// </summary>
        /// <param name="app"></param>
        /// <param name="mode"></param>
        /// <param name="wait"></param>
        public static TSelectionW GetInstance(IIPointApp app, SelectionType mode, WaitCursorHelper wait, bool filterOnLoad = false)
        {
            // Each mode maps to its own slot, so GetSingle and GetMulti return different
            // instances; any value outside the three handled cases throws.
            switch (mode)
            {
                case SelectionType.None:
                    return GetInstance(ref InstanceNoneSelection, app, mode, wait, filterOnLoad);
                    
                case SelectionType.Single:
                    return GetInstance(ref InstanceSingleSelection, app, mode, wait, filterOnLoad);
                    
                case SelectionType.Multiple:
                    return GetInstance(ref InstanceMultipleSelection, app, mode, wait, filterOnLoad);

                default:
                    throw new ErrorDeProgramacionException(
                        "Falta el case en el switch de GetInstance de SingletonEntitySelectionWindow");
            }
        }

        /// <summary>
        /// Set when the container window becomes visible and cleared when it is hidden or when the
        /// next activation has refocused it.
        /// </summary>
        private bool _focusFirstControl = false;

        public SingletonEntitySelectionWindow()
            : base()
        {

        }

        /// <summary>
        /// Constructor privado.  Llamado desde el método estático. La clase se implementa con el patrón de un sólo objeto
        /// que se crea una sola vez.
        /// </summary>
        /// <param name="app">Referencia a la aplicación principal que lo llama</param>
        /// <param name="mode">El modo de operación de la ventana</param>
        protected SingletonEntitySelectionWindow(IIPointApp app, SelectionType mode)
            : base(app, mode)
        {
            // ContainerWindow is read when Loaded fires; if it is null at that point, the
            // visibility and activation handlers are not attached.
            Loaded += (a, b) =>
            {
                // Focusear parámetros
                UIHelper.FocusFirstEnabledControl(this.ValidationContainer);

                if (ContainerWindow != null)
                {
                    ContainerWindow.IsVisibleChanged += ContainerWindow_IsVisibleChanged;
                    ContainerWindow.Activated += ContainerWindow_Activated;
                }

                // Cerrar siempre la ventana independientemente del OnClosing
                Application.Current.MainWindow.Closed += AppClosed;
            };

            Initialized += (a, b) =>
            {
                OnSelectionActivated();
            };

            // Editing is allowed only when the running application is ApplicationID.Main.
            AllowEdit = App.ApplicationID == ApplicationID.Main;
            // Disposal of the context on close is turned off, since a normal close only hides this
            // instance and GetInstance hands it out again later.
            DisposeContextOnClosed = false;
        }

        private void AppClosed(object sender, EventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // Must be set before Close so that OnClosing clears the static slot and Close
                    // calls CloseContainerWindow instead of hiding.
                    ForceClose = true;
                    Close(waitCursor);
                }
            }
            catch (Exception excep)
            {
                ExceptionHandler.HandleException(excep);
            }
        }

        private void ContainerWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Records whether the container became visible (true) or hidden (false);
                // ContainerWindow_Activated acts only on true.
                _focusFirstControl = (bool)e.NewValue;
            }
            catch (Exception excep)
            {
                ExceptionHandler.HandleException(excep);
            }
        }

        private void ContainerWindow_Activated(object sender, System.EventArgs e)
        {
            try
            {
                if (_focusFirstControl)
                {
                    using (WaitCursor())
                    {
                        try
                        {
                            // A focus failure is ignored, so the flag is still reset and
                            // OnSelectionActivated still runs.
                            UIHelper.FocusFirstEnabledControl(this.ValidationContainer);
                        }
                        catch
                        {
                        }
                        // Reset so later activations while the window stays visible do not
                        // refocus; only showing it again sets the flag.
                        _focusFirstControl = false;
                        OnSelectionActivated();
                    }
                }
            }
            catch (Exception excep)
            {
                ExceptionHandler.HandleException(excep);
            }
        }

        protected virtual void OnSelectionActivated() { }

        /// <summary>
        /// Raises PropertyChanged for the window's property that the expression reads, as in
        /// RaisePropertyChanged(x => x.FechaDesde).
        /// </summary>
        protected void RaisePropertyChanged(System.Linq.Expressions.Expression<Func<TSelectionW, object>> property)
        {
            RaisePropertyChanged(GetPropertyName(property));
        }

        protected void HideContainerWindow()
        {
            // Windows implementing IPrincipal are never hidden, and with no container there is
            // nothing to hide.
            if (this.ContainerWindow == null || this.ContainerWindow is IPrincipal)
                return;
            
            var items = this.SelectionControl.GridData.ItemsSource as IList;
            // For example, 2500 rows with the default limit of 2000 are cleared before hiding,
            // while exactly 2000 rows are kept. ClearingSearchForClose is true only during the
            // clear and is reset in finally even if the clear throws.
            if (items != null && items.Count > MaxGridItemsCountOnClose)
            {
                try
                {
                    SelectionControl.ClearingSearchForClose = true;
                    SelectionControl.SetFilteredItems(null);
                }
                finally
                {
                    SelectionControl.ClearingSearchForClose = false;
                }
            }

            ContainerWindow.Hide();
        }

        protected override void ContainerWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    // The flag is true only while OnClosing runs and is reset in finally even if
                    // closing fails.
                    ClosingContainerWindow = true;
                    OnClosing(sender, e, waitCursor);
                }
            }
            catch (Exception excep)
            {
                ExceptionHandler.HandleException(excep);
            }
            finally
            {
                ClosingContainerWindow = false;
            }
        }

        public override bool Close(WaitCursorHelper waitCursor)
        {
            // The CancelEventArgs here is not read afterwards, so a Cancel set by OnClosing does
            // not stop the close or hide that follows; the method always returns true.
            OnClosing(this, new CancelEventArgs(), waitCursor);
            if (ForceClose)
                CloseContainerWindow();
            else
                HideContainerWindow();
            OnClosed(this, new EventArgs(), waitCursor);
            return true;
        }

        protected override void OnClosing(object sender, CancelEventArgs e, WaitCursorHelper wait)
        {
            try
            {
                // Setting the slot to null makes the next GetInstance for this mode build a new
                // window.
                if (ForceClose) // Eliminarme del registro ya que es es forzado
                {
                    switch (this.SelectionMode)
                    {
                        case SelectionType.Multiple: InstanceMultipleSelection = null; break;
                        case SelectionType.Single: InstanceSingleSelection = null; break;
                        case SelectionType.None: InstanceNoneSelection = null; break;
                    }
                }
                else // Ocultarme, me volveré a mostrar desde el menú
                { 
                    // Cancelling keeps the container window alive, so GetInstance can return this
                    // same instance later.
                    e.Cancel = true;
                    HideContainerWindow();
                }
                base.OnClosing(sender, e, wait);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Set by OnSelect and reset at the start of each ShowPopup, so it tells whether a
        /// selection was made during the current showing.
        /// </summary>
        bool _selected = false;
        protected override void OnSelect(List<EntitySelectionData<T>> items)
        {
            base.OnSelect(items);
            _selected = true;
        }
        public override bool ShowPopup(Window owner, WaitCursorHelper waitCursor)
        {
            _selected = false;
            
            if (ContainerWindow != null)
            {
                try
                {
                    // The grid's focused row becomes the selected item before showing, and the
                    // owner is set only while the modal dialog is open.
                    SetSelectedItem(SelectionControl.GridData.GetFocusedRow());
                    ContainerWindow.Owner = owner;
                    SelectionControl.Opened();
                    ContainerWindow.ShowWindowDialog(waitCursor);
                    ContainerWindow.Owner = null;
                    // Returns true only when OnSelect ran during this dialog and at least one item
                    // is selected.
                    return this.SelectedItems.Count > 0 && _selected;
                }
                catch { } // Pasa a showDialog si falla
            }
            // Reached when there is no container window or when showing it threw; the result still
            // also requires _selected.
            return base.ShowPopup(owner, waitCursor) && _selected;
        }
    }
}
