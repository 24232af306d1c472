/*
 * Edits an order between branches inside the base entity edit window. Nuevo stores who serves the
 * order before Select runs, because NewItem reads those fields to fill in the origin and
 * destination. RaiseActualChanged republishes every permission flag and every branch and warehouse
 * binding. While it does, _IsRaisingActual makes the branch setters ignore values that the bound
 * controls write back. Lines merge quantities per article, and each state button goes through
 * CambiarEstado, which saves, runs a facade action and reloads the order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// An order between branches: its origin (the branch that serves it), its destination branch
    /// and warehouse, its observations and its lines. Header and lines change only while the
    /// order is Pendiente; afterwards only the observations are saved.
    /// </summary>
    public partial class PedidoEdit : EntityEditForm<Pedido>, INotifyPropertyChanged
    {
        bool _IsReadOnly;
        /// <summary>
        /// True only inside RaiseActualChanged, so the setters of the origin, destination and
        /// warehouse properties do nothing while bindings refresh.
        /// </summary>
        bool _IsRaisingActual;
        /// <summary>
        /// Set by Nuevo and read by NewItem; both fields matter only for the next new order.
        /// </summary>
        bool _EsOrigen;
        Sucursal _SucursalOrigenNuevo;

        public List<Sucursal> SucursalLookup { get; set; }
        public SKUEmpresa NewArticulo { get; set; }
        public double CantArticulo { get; set; }

        public PedidoEdit(IIPointApp app)
            : base(app)
        {
            // Non-deleted branches are loaded once. SucursalOrigen and SucursalDestino look up the
            // order's IDs in this list, so an order that points at a deleted branch shows that
            // branch as empty.
            SucursalLookup = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true, x => x.Depositos).Where(x => !x.Borrado).ToList();
            CloseOnSave = false;
            // Starts at 1 so an article can be added without typing a quantity; BtnAgregar_Click
            // ignores zero or negative amounts.
            CantArticulo = 1;
            Titulo = Labels.PedidoEdit_Title;
            InitializeComponent();
        }

        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set
            {
                _IsReadOnly = value;
                this.RaisePropertyChanged(x => x.IsReadOnly);
                // Re-raising everything keeps the IsEditable and Puede* flags in step with the new
                // read-only state; with no order loaded there is nothing to refresh.
                if (Actual != null)
                    RaiseActualChanged(null);
            }
        }

        /// <summary>
        /// Header and lines change only while the order is Pendiente; in every other state only the
        /// observations are saved.
        /// </summary>
        public bool IsEditable { get { return !IsReadOnly && Actual != null && Actual.EstadoPedido == EstadoPedido.Pendiente; } }
        public bool PuedeGuardar { get { return !IsReadOnly && Actual != null; } }
        /// <summary>
        /// For example, a saved order that is Observado can still be confirmed, but an Enviado one
        /// can only be accepted or closed.
        /// </summary>
        public bool PuedeConfirmar { get { return Guardado && (Actual.EstadoPedido == EstadoPedido.Pendiente || Actual.EstadoPedido == EstadoPedido.Observado); } }
        public bool PuedeAceptar { get { return Guardado && (Actual.EstadoPedido == EstadoPedido.Pendiente || Actual.EstadoPedido == EstadoPedido.Observado || Actual.EstadoPedido == EstadoPedido.Enviado); } }
        public bool PuedeCerrar { get { return Guardado && Actual.EstadoPedido != EstadoPedido.Cerrado; } }
        public bool PuedeReactivar { get { return Guardado && Actual.EstadoPedido == EstadoPedido.Cerrado; } }
        /// <summary>
        /// An order counts as saved once it is no longer a new entity; all the state actions and
        /// deleting depend on this.
        /// </summary>
        bool Guardado { get { return !IsReadOnly && Actual != null && !Actual.IsNewEntity(); } }

        public Sucursal SucursalOrigen
        {
            // Returns the instance from SucursalLookup, not Actual.SucursalOrigen, so that the
            // combo box selection matches by reference.
            get { return Actual == null ? null : SucursalLookup.FirstOrDefault(x => x.ID == Actual.IDSucursalOrigen); }
            set
            {
                if (_IsRaisingActual || Actual == null)
                    return;
                Actual.SucursalOrigen = value;
                // Clearing the origin stores 0, while the destination and warehouse store null.
                Actual.IDSucursalOrigen = value?.ID ?? 0;
            }
        }

        public Sucursal SucursalDestino
        {
            get { return Actual == null ? null : SucursalLookup.FirstOrDefault(x => x.ID == Actual.IDSucursalDestino); }
            set
            {
                if (_IsRaisingActual || Actual == null)
                    return;
                Actual.SucursalDestino = value;
                Actual.IDSucursalDestino = value?.ID;
                // Changing the destination refreshes the warehouse list and then picks a
                // warehouse. With exactly one non-deleted warehouse, that one is chosen; with none
                // or two or more, the choice is cleared.
                this.RaisePropertyChanged(x => x.DepositosDestino);
                var depositos = DepositosDestino;
                DepositoDestino = depositos.Count == 1 ? depositos[0] : null;
                this.RaisePropertyChanged(x => x.DepositoDestino);
            }
        }

        public List<Deposito> DepositosDestino
        {
            get { return SucursalDestino == null ? new List<Deposito>() : SucursalDestino.Depositos.Where(x => !x.Borrado).ToList(); }
        }

        public Deposito DepositoDestino
        {
            // Matches only the non-deleted warehouses of the current destination, so a warehouse
            // stored on the order from another branch reads as null.
            get { return DepositosDestino.FirstOrDefault(x => x.ID == Actual.IDDepositoDestino); }
            set
            {
                if (_IsRaisingActual || Actual == null)
                    return;
                Actual.DepositoDestino = value;
                Actual.IDDepositoDestino = value?.ID;
            }
        }

        /// <summary>
        /// Starts a new order. With esOrigen the session's branch serves it (it is the origin unless
        /// sucursalOrigen is given); otherwise the session's branch asks it from sucursalOrigen.
        /// </summary>
        public bool Nuevo(bool esOrigen, Sucursal sucursalOrigen, WaitCursorHelper wait)
        {
            _EsOrigen = esOrigen;
            _SucursalOrigenNuevo = sucursalOrigen;
            // The fields must be set before Select, because NewItem reads them when it builds the
            // order.
            return Select<Pedido>(null, wait);
        }

        #region Overrides

        protected override Pedido RetrieveSelectedEntity(long id)
        {
            return Facade.GetPedidoForEdit(new EntityID<Pedido>(id), _QueryHelper);
        }

        protected override Pedido NewItem(WaitCursorHelper wait)
        {
            var sucursal = App.SessionManager.Sucursal;
            var pedido = new Pedido { Fecha = Facade.GetFechaActual(_QueryHelper), EstadoPedido = EstadoPedido.Pendiente };
            // With esOrigen and no sucursalOrigen, the session branch is the origin. With
            // sucursalOrigen given, that branch is the origin. With neither, the origin ID is 0.
            pedido.IDSucursalOrigen = (_SucursalOrigenNuevo ?? (_EsOrigen ? sucursal : null))?.ID ?? 0;
            // A requesting branch is its own destination; when esOrigen is set, the destination is
            // left for the user to choose.
            if (!_EsOrigen)
                pedido.IDSucursalDestino = sucursal?.ID;
            return pedido;
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // Once the order has left Pendiente, only its description is written back through the
            // facade.
            if (IsEditable)
                Facade.SavePedido(Actual, _QueryHelper);
            else
                Facade.ModificarObservacionPedido(Actual.ID, Actual.Descripcion, _QueryHelper);
            // Republishes the flags after saving, so a newly saved order enables the delete and
            // state buttons.
            RaiseActualChanged(wait);
        }

        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            Facade.BorrarPedido(Actual.GetEntityID(), _QueryHelper);
        }

        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            try
            {
                // The finally block clears the flag even if the base call throws, so the setters
                // never stay blocked.
                _IsRaisingActual = true;
                Titulo = Labels.PedidoEdit_Title + " " + Actual.SerieYNroInterno;
                // Only a stored order can be deleted.
                CanDelete = Guardado;
                BtnDelete.IsEnabled = CanDelete;
                this.RaisePropertyChanged(x => x.IsEditable);
                this.RaisePropertyChanged(x => x.PuedeGuardar);
                this.RaisePropertyChanged(x => x.PuedeConfirmar);
                this.RaisePropertyChanged(x => x.PuedeAceptar);
                this.RaisePropertyChanged(x => x.PuedeCerrar);
                this.RaisePropertyChanged(x => x.PuedeReactivar);
                this.RaisePropertyChanged(x => x.SucursalOrigen);
                this.RaisePropertyChanged(x => x.SucursalDestino);
                this.RaisePropertyChanged(x => x.DepositosDestino);
                this.RaisePropertyChanged(x => x.DepositoDestino);
                base.RaiseActualChanged(wait);
            }
            finally
            {
                _IsRaisingActual = false;
            }
        }

        protected override Button DeleteButton
        {
            get { return BtnDelete; }
        }

        protected override List<FrameworkElement> ControlsToFocus
        {
            get { return new List<FrameworkElement>() { SelArticulo }; }
        }

        #endregion

        #region Events

        private object SearchArticuloClick(WaitCursorHelper wait)
        {
            // The picker's result is reloaded by ID as a full SKUEmpresa before it is used as the
            // new article; cancelling the picker yields null.
            var seleccion = SelectEntity<SKUEmpresa>(wait);
            if (seleccion == null)
                return null;
            return Facade.GetSKUsEmpresaByIDs(new List<EntityID<SKUEmpresa>> { new EntityID<SKUEmpresa>(seleccion.ID) }, false, _QueryHelper).FirstOrDefault();
        }

        private object SearchArticuloByCode(string code, WaitCursorHelper wait)
        {
            // The barcode lookup applies the enabled quality and management-unit filters.
            return Facade.GetSKUEmpresaByCodigoBarras(code, PrincipalBase.SKUFilterCalidadesHabilitadas, PrincipalBase.SKUFilterUnidadesGestionHabilitadas, true, _QueryHelper);
        }

        private void BtnAgregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (NewArticulo == null || CantArticulo <= 0)
                    return;
                // Adding an article that is already listed adds to its line: 3 units present plus
                // 2 added gives one line of 5.
                var linea = Actual.SKUs.FirstOrDefault(x => x.IDSKUEmpresa == NewArticulo.ID);
                if (linea == null)
                    Actual.SKUs.Add(new PedidoSKU { IDSKUEmpresa = NewArticulo.ID, SKUEmpresa = NewArticulo, Cantidad = CantArticulo });
                else
                    linea.Cantidad += CantArticulo;
                // The grid is refreshed so it shows the changed quantity, the form is marked
                // modified, and the article selector is cleared for the next entry.
                GrdArticulos.RefreshData();
                SetModified(GrdArticulos);
                NewArticulo = null;
                this.RaisePropertyChanged(x => x.NewArticulo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnQuitar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RemoveFromGrid(GrdArticulos, Actual.SKUs);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ArticulosView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Editing a quantity in the grid also counts as an unsaved change.
            SetModified(GrdArticulos);
        }

        private void BtnConfirmar_Click(object sender, RoutedEventArgs e)
        {
            // Each state button passes its facade transition to CambiarEstado, which saves first
            // and reloads afterwards.
            CambiarEstado(Facade.ConfirmarPedidoPorSolicitante);
        }

        private void BtnAceptar_Click(object sender, RoutedEventArgs e)
        {
            CambiarEstado(Facade.AceptarPedido);
        }

        private void BtnCerrarPedido_Click(object sender, RoutedEventArgs e)
        {
            CambiarEstado(Facade.CerrarPedido);
        }

        private void BtnReactivar_Click(object sender, RoutedEventArgs e)
        {
            CambiarEstado(Facade.AbrirPedido);
        }

        /// <summary>
        /// Saves pending changes first, then moves the stored order and reloads it.
        /// </summary>
        private void CambiarEstado(Action<EntityID<Pedido>, QueryHelper> accion)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Unsaved edits are saved first. If that save fails, the transition is
                    // skipped, so it never acts on a stored order that differs from the screen.
                    if (IsModified && !Save(false, wait))
                        return;
                    accion(Actual.GetEntityID(), _QueryHelper);
                    // Reloading replaces the edited copy with the stored one, so the modified flag
                    // is cleared and listeners are told about the new state.
                    RetriveActual();
                    IsModified = false;
                    OnNotify(Actual, false, false, wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        #endregion
    }
}
