/*
 * Edits a Remito entity in a WPF form with DevExpress grid and editors, moving the entity through
 * the base edit form's lifecycle hooks. OnActualSetting runs before the base class stores the
 * entity: it derives the remito type, origin and destination branches, the OMS flag and the user's
 * permissions. OnActualSetted then loads address and preprinted-number data. RaiseActualChanged
 * fills the article grid, the deposit combos and the location lookup. DoSave validates and may ask
 * for role authorization before passing to the base save. The flags _IsRaisingActual and
 * IsSettingTempUbicaciones mark those refresh phases while they run.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using MileLio.Common.BL.Model;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Stock
{
    public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged
    {


        protected override void OnActualSetting(Remito actualEntity, WaitCursorHelper wait)
        {
            if (actualEntity != null && actualEntity.TipoDocumento != null)
            {
                // The series and number validators are only enforced when the document type is
                // manual, so non-manual types can be saved with these fields empty.
                UIHelper.SetValidationRulesActive(TxtSerieManual, actualEntity.TipoDocumento.Manual);
                UIHelper.SetValidationRulesActive(TxtNumeroManual, actualEntity.TipoDocumento.Manual);

                SetManualPreImpreso(actualEntity);
            }


            // The checks below run in sequence, so a later match overrides an earlier one. A
            // remito with both a Cliente and a destination deposit ends up INTERNO or
            // CONSIGNACION, depending on whether the destination branch is a consignment branch.
            if (!actualEntity.IsNewEntity())
            {
                // A missing estimated arrival date defaults to tomorrow, passed through
                // GetDateFloor.
                actualEntity.FechaEstimadaArribo = actualEntity.FechaEstimadaArribo ?? Facade.GetFechaActual().AddDays(1).GetDateFloor();

                if (actualEntity.Cliente != null)
                    TipoRemito = TipoRemito.A_CLIENTE;

                if (actualEntity.DepositoDestino != null && !actualEntity.DepositoDestino.Sucursal.EsConsignacion)
                    TipoRemito = TipoRemito.INTERNO;

                if (actualEntity.DepositoDestino != null && actualEntity.DepositoDestino.Sucursal.EsConsignacion)
                    TipoRemito = TipoRemito.CONSIGNACION;

                this.RaisePropertyChanged(x => x.TipoRemito);
                UpdateTipoRemito(actualEntity);
            }

            if (actualEntity.IsNewEntity())
            {
                // The session branch is loaded together with the default location of its first
                // deposit. Its sales deposit becomes the initial origin of a new remito.
                Sucursal sucursal = App.SessionManager.Sucursal != null
                    ? Facade.GetObjectByID<Sucursal>(App.SessionManager.Sucursal.ID, _QueryHelper, true, x => x.Depositos[0].UbicacionDefault)
                    : null;

                if (sucursal != null)
                {
                    SucursalOrigen = sucursal;
                    this.RaisePropertyChanged(x => x.SucursalOrigen);

                    actualEntity.DepositoOrigen = sucursal.DepositoVentas;
                }

                RemitoDeOMS = actualEntity.IDOrdenWeb.HasValue;
            }
            else
            {
                if (actualEntity.DepositoOrigen != null)
                    SucursalOrigen = actualEntity.DepositoOrigen.Sucursal;

                this.RaisePropertyChanged(x => x.SucursalOrigen);

                if (actualEntity.DepositoDestino != null)
                    SucursalDestino = actualEntity.DepositoDestino.Sucursal;

                this.RaisePropertyChanged(x => x.SucursalDestino);

                RemitoDeOMS = actualEntity.IDOrdenWeb.HasValue;
                if (RemitoDeOMS)
                {
                    // A remito linked to a web order (IDOrdenWeb set) is looked up to see whether
                    // it is the final one for that order.
                    var esFinal = Facade.EsRemitoFinalOrdenWeb(actualEntity.GetEntityID());
                    // Throwing here stops the setup before base.OnActualSetting runs, so the
                    // entity is never shown for editing.
                    if (esFinal)
                    {
                        // esto no tiene que poder hacerse. bloqueado el intento de edición

                        throw new BusinessException("No se puede editar un remito final de OMS", ExceptionType.INFORMATION);
                    }
                }
            }

            RaisePropertyChanged("RemitoDeOMS");

            // Both permission flags are resolved against the origin deposit. If there is no origin
            // deposit, they keep whatever values they already had.
            if (actualEntity.DepositoOrigen != null)
            {
                tienePermisoAuditoriaRemitos = Facade.UsuarioTienePermiso(MileLio.Commons.Properties.FuncionesSeguridadCodes.AUDIT_REMITO, actualEntity.DepositoOrigen, App.SessionManager.PermisosUsuario);
                tienePermisoRecepcionRemitosDesdeManager = Facade.UsuarioTienePermiso(MileLio.Commons.Properties.FuncionesSeguridadCodes.RECEPCIONAR_REMITO_DESDE_MANAGER, actualEntity.DepositoOrigen, App.SessionManager.PermisosUsuario);
            }

            // TotalArticulosEnviar is only set when the summed send quantity is exactly 1. Any
            // other total leaves the property untouched.
            if (actualEntity.Lineas.SumIfAny(x => x.CantidadEnviar) == 1)
                TotalArticulosEnviar = 1;


            base.OnActualSetting(actualEntity, wait);
        }



        protected override void OnActualSetted(WaitCursorHelper wait)
        {
            // The current destination address is added to the lookup if it is missing, so the
            // bound selector can display it.
            if (Actual.DireccionDestino != null && !DireccionLookup.Contains(Actual.DireccionDestino))
                DireccionLookup.Add(Actual.DireccionDestino);

            // The next preprinted number is only computed for documents not yet printed, and only
            // when the session has a POS.
            if (!Actual.FechaImpresion.HasValue && App.SessionManager.POSid.HasValue)
            {
                var EntidadPos = new EntityID<POS>(App.SessionManager.POSid.Value);
                this.ProxNroImpreso = Facade.GetSiguienteNumeroPreimpreso(new EntityID<TipoDocumento>(Actual.IDTipoDocumento), EntidadPos, _QueryHelper).ToStringOrEmpty();
                RaisePropertyChanged("ProxNroImpreso");
            }

            // The origin deposit ID is recorded as it was when the entity was set.
            IDDepositoOriginal = new EntityID<Deposito>(Actual.IDDepositoOrigen);

            SetTipoDestinoRemito();

            base.OnActualSetted(wait);
        }

        /// <summary>
        /// Forces the remito type from the document type's configured destination and disables the
        /// type radio button. It returns early when there is no document type, or when the
        /// configured destination is SIN_ESPECIFICAR or ELECCION_DE_USUARIO.
        /// </summary>
        private void SetTipoDestinoRemito()
        {
            // Si se cargo desde OMS el tipo de documento, 
            // 1- te da la posibilidad de cambiarlo,
            // 2- el tipo de documento esta dado segun el remito que proviene de OMS
            if (!(TipoDocumento != null && TipoDocumento.TipoDocumentoRemitoDestino != TipoDocumentoRemitoDestino.SIN_ESPECIFICAR) ||
                TipoDocumento.TipoDocumentoRemitoDestino == TipoDocumentoRemitoDestino.ELECCION_DE_USUARIO)
                return;

            if (TipoDocumento.TipoDocumentoRemitoDestino == TipoDocumentoRemitoDestino.A_CLIENTE)
                TipoRemito = TipoRemito.A_CLIENTE;
            if (TipoDocumento.TipoDocumentoRemitoDestino == TipoDocumentoRemitoDestino.INTERNO)
                TipoRemito = TipoRemito.INTERNO;
            if (TipoDocumento.TipoDocumentoRemitoDestino == TipoDocumentoRemitoDestino.CONSIGNACION)
                TipoRemito = TipoRemito.CONSIGNACION;

            RaisePropertyChanged("TipoRemito");
            this.TipoRemitoRadioButton.IsEnabled = false;
        }

        protected override void RaiseActualChanged(WaitCursorHelper wait)
        {
            try
            {
                // _IsRaisingActual stays true for the whole refresh and is cleared in the outer
                // finally block, even if a step throws.
                _IsRaisingActual = true;

                // The grid rows are built only once: when ListArticulos is empty and the entity
                // has lines. Later refreshes do not duplicate them. Stock is looked up only when
                // an origin deposit exists; otherwise every row gets an empty stock list.
                if (!ListArticulos.Any() && Actual.Lineas.Any())
                {
                    var productos = Actual.Lineas.Select(x => (SKUEmpresaSelectionData)new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(x.SKUEmpresa)).ToList();
                    var stock = new List<ConsultaStock>();
                    if (Actual.DepositoOrigen != null)
                        stock = Facade.GetConsultaStockSKUEmpresaEnDeposito(productos, Actual.DepositoOrigen.IDDeposito, true, true, _QueryHelper);
                    Actual.Lineas.ToList().ForEach(x => ListArticulos.Add(MakeArticuloRemito(x, stock, wait)));
                    UpdateImagenesLineas();
                }

                this.RaisePropertyChanged(x => x.NombreUsuarioConfirmacion);

                PedidoTitle = Actual.Pedido == null ? Labels.RemitoEdit_SinPedido : Actual.Pedido.SerieYNroInterno;
                this.RaisePropertyChanged(x => x.PedidoTitle);

                try
                {
                    IsSettingTempUbicaciones = true;

                    // The current deposits are captured before the combo sources are replaced,
                    // then written back to the entity afterwards. This way, swapping ItemsSource
                    // does not leave them changed.
                    var depositoOrigenPrevio = Actual.DepositoOrigen;
                    var depositoDestinoPrevio = Actual.DepositoDestino;

                    if (CmbSucursalOrigen.SelectedItem != null)
                        CmbDepositoOrigen.ItemsSource = (CmbSucursalOrigen.SelectedItem as Sucursal).Depositos.Where(x => !x.Borrado);
                    else
                        CmbDepositoOrigen.ItemsSource = new List<Deposito>();

                    if (CmbSucursalDestino.SelectedItem != null)
                    {
                        var sucursal = CmbSucursalDestino.SelectedItem as Sucursal;

                        // The final order is by Nombre. The earlier ordering on
                        // SucursalesDepositoVentas only survives as a tie-breaker among equal
                        // names, because OrderBy is stable.
                        CmbDepositoDestino.ItemsSource = sucursal.Depositos.Where(x => !x.Borrado).OrderBy(x => x.SucursalesDepositoVentas.Any()).OrderBy(x => x.Nombre).ToList();

                        // Logical deposits are only offered when the destination branch is the
                        // remito's own Sucursal.
                        if (!sucursal.Equals(Actual.Sucursal))
                        {
                            (CmbDepositoDestino.ItemsSource as List<Deposito>).RemoveAll(x => x.EsLogico);
                        }

                        // When exactly one destination deposit remains, it is chosen automatically
                        // and overrides the previous destination.
                        if ((CmbDepositoDestino.ItemsSource as List<Deposito>).Count == 1)
                            depositoDestinoPrevio = (CmbDepositoDestino.ItemsSource as List<Deposito>).First();
                    }
                    else
                        CmbDepositoDestino.ItemsSource = new List<Deposito>();

                    // Lo mantengo seteado en el actual
                    Actual.DepositoOrigen = depositoOrigenPrevio;
                    Actual.DepositoDestino = depositoDestinoPrevio;

                    // Locations are only loaded for the Remitir and Recibir actions with a
                    // destination deposit, filtered to the distinct SKUs in the lines. For
                    // example, three lines sharing two SKUs query two SKU IDs.
                    if (Actual.DepositoDestino != null &&
                        (Accion == AccionRemito.Remitir || Accion == AccionRemito.Recibir))
                        UbicacionLookup = Facade.GetAllDepositoUbicacionesActivas(
                        Actual.DepositoDestino.IDDeposito, Actual.Lineas
                        .Select(x => x.IDSKUEmpresa)
                        .Distinct().ToList(), _QueryHelper);
                    else
                        UbicacionLookup = new List<DepositoUbicacion>(); 
                    this.RaisePropertyChanged(x => x.UbicacionLookup);

                    // A single available location is preselected. With zero or several, Ubicacion
                    // keeps its current value.
                    if (UbicacionLookup.Count == 1)
                    {
                        Ubicacion = UbicacionLookup.First();
                        this.RaisePropertyChanged(x => x.Ubicacion);
                    }

                    // Once the remito leaves PENDIENTE, the type, client, branch and deposit
                    // selectors are all locked.
                    if (Actual.EstadoRemito != EstadoRemito.PENDIENTE) //Por Remitido, Entregado, Recibido o Anulado)
                    {
                        this.ItemTipoRemito.IsEnabled = false;
                        this.BtnCliente.IsEnabled = false;
                        this.CmbSucursalOrigen.IsEnabled = false;
                        this.CmbDepositoOrigen.IsEnabled = false;
                        this.CmbSucursalDestino.IsEnabled = false;
                        this.CmbDepositoDestino.IsEnabled = false;
                    }


                    // The destination address is resolved from the lookup first. It is fetched
                    // from the database only if still missing and the remito has a client. In that
                    // case the lookup is reduced to that single address.
                    if (Actual.IDDireccionDestino.HasValue && Actual.DireccionDestino == null && DireccionLookup.Any())
                        Actual.DireccionDestino = DireccionLookup.Where(x => x.IDDireccion == Actual.IDDireccionDestino).FirstOrDefault();

                    if (Actual.IDDireccionDestino.HasValue && Actual.DireccionDestino == null && Actual.IDCliente.HasValue)
                    {
                        Actual.DireccionDestino = Facade.GetObjectByID<Direccion>(Actual.IDDireccionDestino.Value, _QueryHelper);
                        DireccionLookup.Clear();
                        DireccionLookup.Add(Actual.DireccionDestino);
                    }
                }
                finally
                {
                    IsSettingTempUbicaciones = false;
                }

                // The destination branch lookup is assigned the same list instance as
                // SucursalLookup.
                this.SucursalDestinoLookup = this.SucursalLookup;

                // Actions other than Editar, Auditar and Recibir leave Titulo at its previous
                // value.
                switch (Accion)
                {
                    case AccionRemito.Editar:
                        Titulo = Labels.RemitoEdit_Title;
                        break;
                    case AccionRemito.Auditar:
                        Titulo = Labels.RemitoEdit_AuditarTitle;
                        break;
                    case AccionRemito.Recibir:
                        Titulo = Labels.RemitoEdit_RecibirTitle;
                        break;
                    default:
                        break;
                }
                this.RaisePropertyChanged(x => x.Titulo);
                this.RaisePropertyChanged(x => x.SucursalDestinoLookup);

                // The base refresh runs before the type, state and location updates, which read
                // the entity as refreshed by it.
                base.RaiseActualChanged(wait);
                UpdateTipoRemito(Actual);
                UpdateEstado();
                UpdateUbicaciones(wait);
            }
            finally
            {
                _IsRaisingActual = false;
            }
        }


        private void UpdateImagenesLineas()
        {
            // Products without a main image map to ID 0 through CeroIfNull. Thumbnails and URLs
            // are fetched in one batch each and matched back by that ID.
            var imagenes = ListArticulos.Select(x => x.Linea.SKUEmpresa.ProductoEmpresa.Producto.IDImagenPrincipal.CeroIfNull()).ToList();

            var thumbnails = Facade.GetThumbnailImages(imagenes);

            var urls = Facade.GetURLImages(imagenes.Select(x => new EntityID<Imagen>(x)).Distinct().ToList());

            ListArticulos.ToList()
                .ForEach(x =>
                {
                    var producto = x.Linea.SKUEmpresa.ProductoEmpresa.Producto;
                    var imagen = new Imagen()
                    {
                        IDImagen = producto.IDImagenPrincipal.CeroIfNull(),
                        Thumbnail = thumbnails.GetValue(producto.IDImagenPrincipal.CeroIfNull(), null),
                        ImageURL = urls.GetValue(producto.IDImagenPrincipal.CeroIfNull(), null),
                    };
                    // The Imagen built here is the source of the URL later read when a grid image
                    // is clicked.
                    producto.ImagenPrincipal = imagen;
                });
        }

        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked row is found from the mouse position. Clicks that do not land on an
            // ArticuloRemito row are ignored.
            int row = GrdArticulos.View.GetRowHandleByMouseEventArgs(e);
            ArticuloRemito articuloSeleccionado = GrdArticulos.GetRow(row) as ArticuloRemito;
            if (articuloSeleccionado == null)
                return;

            long? imagenId = articuloSeleccionado.Linea.SKUEmpresa.ProductoEmpresa.Producto.IDImagenPrincipal;
            var url = articuloSeleccionado.Linea.SKUEmpresa.ProductoEmpresa.Producto.ImagenPrincipal.ImageURL;

            if (!imagenId.HasValue)
                return;

            // The image is fetched by ID here and shown in a modal viewer together with the URL
            // cached by UpdateImagenesLineas.
            Imagen img = Facade.GetEmptyObjectByID<Imagen>(imagenId.Value);

            var imageViewer = new ImageViewer(img.Img, null, null, url);
            imageViewer.ShowDialog();

        }




        protected override void RetriveActual()
        {
            // The query context is recreated before reloading, so the reload does not go through
            // the previous context.
            _QueryHelper.ReCreateContext();
            base.RetriveActual();
        }

        protected override Button DeleteButton { get { return BtnDelete; } }
        protected override List<FrameworkElement> ControlsToFocus { get { return new List<FrameworkElement>() { _artSelection }; } }

        /// <summary>
        /// The validations are checked in order, and the first failure shows its message and
        /// cancels the save.
        /// </summary>
        protected override bool DoSave(bool closing, WaitCursorHelper wait)
        {
            if (ListArticulos.Count == 0)
            {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.DebeIngresarAlgunArticulo, wait);
                return false;
            }
            else if (Accion != AccionRemito.Recibir && Accion != AccionRemito.Auditar && ListArticulos.Any(x => x.Linea.CantidadEnviar <= 0))
            {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.DebeIngresarCantidad, wait);
                return false;
            }
            else if (Actual.DepositoOrigen != null && Actual.DepositoOrigen.Equals(Actual.DepositoDestino))
            {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.RemitoEdit_DepositosDuplicados, wait);
                return false;
            }
            else if (Accion != AccionRemito.Auditar && Actual.FechaEstimadaArribo.HasValue && Actual.FechaEnviar.HasValue &&
                Actual.FechaEstimadaArribo < Actual.FechaEnviar.GetDateFloorOrMinDate())
            {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.RemitoEdit_FechaEnviarMayorFechaEstimadaArribo, wait);
                return false;
            }
            else
            {
                // Role authorization is only requested for pending remitos whose document type
                // lists authorized roles, and only when usuarioAutorizado is false.
                if (TipoDocumento.RolesAutorizados.Any()
                && Actual.EstadoRemito == EstadoRemito.PENDIENTE
                && !usuarioAutorizado)
                {
                    var roles_E = TipoDocumento.RolesAutorizados
                        .Select(x => x.GetEntityID())
                        .ToList();

                    // If the session user already holds one of the roles, the save continues
                    // without showing the authorization window.
                    var resAuth = Facade.UsuarioTieneAlgunoDeLosRoles(App.SessionManager.Usuario.GetEntityID(), roles_E, App.SessionManager.GetEntidadParaPermisoSeguridad(), _QueryHelper);

                    if (!resAuth)
                    {
                        var auth = new AutorizacionWindow(App, this.ContainerWindow, this.Actual, String.Format(Labels.AutorizacionWindow_Accion, TipoDocumento.Nombre), String.Format(Labels.AutorizacionWindow_Denegado, TipoDocumento.Nombre), null, _QueryHelper, partialContext: roles_E);

                        // Only an explicit false from the authorization dialog cancels the save;
                        // any other result continues to base.DoSave.
                        if (auth.ShowWindowDialog() == false)
                        {
                            return false;
                        }
                    }
                }

                return base.DoSave(closing, wait);
            }
        }

        protected override void SaveEntity(WaitCursorHelper wait)
        {
            // The save is delegated to the facade using the form's current query context.
            Facade.SaveRemito(Actual, _QueryHelper);
        }

        protected override void DeleteEntity(WaitCursorHelper wait)
        {
            Facade.DeleteObject(Actual, _QueryHelper);
        }

        protected override void OnEscape(WaitCursorHelper wait)
        {
            //Evitamos el cierre del formulario
        }

        protected override Remito NewItem(WaitCursorHelper wait)
        {
            // New remitos start as BORRADOR with an empty line collection. The estimated arrival
            // defaults to tomorrow, passed through GetDateFloor, and FechaDocumento is the current
            // facade date.
            var item = new Remito
            {
                Empresa = Facade.GetObjectByID<Empresa>(App.SessionManager.Empresa.ID, _QueryHelper),
                FechaEstimadaArribo = Facade.GetFechaActual().AddDays(1).GetDateFloor(),
                Sucursal = App.SessionManager.Sucursal == null ? null : Facade.GetObjectByID<Sucursal>(App.SessionManager.Sucursal.ID, _QueryHelper),
                FechaDocumento = Facade.GetFechaActual(), // Definimos FechaDocumento = hoy
                TipoDocumento = this.TipoDocumento,
                Moneda = MonedaLocal,
                EstadoRemito = EstadoRemito.BORRADOR,
                Lineas = new TrackableCollection<RemitoLinea>(),
            };

            return item;
        }
    }
}
