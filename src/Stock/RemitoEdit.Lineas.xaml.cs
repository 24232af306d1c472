/*
 * Manages the article lines of a remito edit form: adding articles by SKU and quantity, lot and
 * serial entry, stock authorization, remitting, delivering, splitting, print preview and opening
 * an article's ledger. An added article flows from the typed quantity through validation. It is
 * either merged into an existing ArticuloRemito with the same SKUEmpresa or built as a new line
 * through the Facade, with stock and lot data, and appended to ListArticulos. OnAddArticulo then
 * clears the inputs and refreshes the grid. ListArticulos, Accion, Estado, Actual and RemitoDeOMS
 * are shared by all the steps and decide which quantity field a merge touches. Entregar requires
 * every article to have a Ubicacion, which Remitir fills in automatically only when exactly one
 * location exists.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using DevExpress.XtraReports.UI;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using Res = MileLio.Commons.UI.Properties.Labels;
using System.Windows.Input;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Debe estar marcado como "Page"
    /// http://www.devexpress.com/Support/Center/Example/Details/Q537437
    /// </summary>
    public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged
    {
        /// <summary>
        /// Muestra el popup de autorización con el mensaje correspondiente y vuelve a chequear los errores de stock si se ingresó un usuario válido.
        /// </summary>
        private bool AutorizarRemitirSinStock()
        {
            // The window is bound to this remito's ID and requires the
            // REMITIR_CON_STOCK_INSUFICIENTE function; the two texts are its title and the message
            // shown when the entered user lacks that permission.
            AutorizacionWindow w = new AutorizacionWindow(
                    this.App,
                    this.ContainerWindow,
                    typeof(Remito),
                    this.Actual.ID,
                    "Remitir artículos con stock insuficiente",
                    "El usuario ingresado no tiene permisos para remitir artículos sin stock suficiente.",
                    null,
                    null,
                    true,
                    FuncionesSeguridadCodes.REMITIR_CON_STOCK_INSUFICIENTE
                );
            // GetValueOrDefault treats a null dialog result like a cancel, so the authorization is
            // saved and AutorizadoContinuarSinStock raised only on an explicit true; otherwise the
            // flag is left as it was and false is returned.
            if (w.ShowWindowDialog().GetValueOrDefault())
            {
                this.Facade.SaveAutorizacion(w.Autorizacion);
                this.AutorizadoContinuarSinStock = true;
                return true;
            }
            return false;
        }

        private void Remitir()
        {
            this._remitiendo = true;
            // Existing groups are cleared first so the grid ends up grouped by product name alone
            // rather than nested under earlier groupings.
            this.GrdArticulos.ClearGrouping();
            this.GrdArticulos.GroupBy("Linea.SKUEmpresa.SKU.Producto.Nombre");

            this.UpdateEstado();

            // With a single available location every article gets it, so the Ubicacion check in
            // Entregar passes without input; with zero or several locations the user must assign
            // them.
            if (_AllUbicaciones.Count == 1)
            {
                foreach (ArticuloRemito a in ListArticulos)
                    a.Ubicacion = _AllUbicaciones.First();
            }
        }

        /// <summary>
        /// Steps run in a fixed order: verify locations, resolve the user, save unless already
        /// saved, print when required, deliver through the Facade, then close this form and reopen
        /// the remito in Editar mode.
        /// </summary>
        private void Entregar(WaitCursorHelper wait, bool remitoGuardadoEnPasoAnterior)
        {
            // One article without a location aborts before anything is saved or printed.
            if (this.ListArticulos.Any(x => x.Ubicacion == null))
            {
                MessageHandler.ShowErrorMessage(
                    this.ContainerWindow,
                    Labels.RemitoEdit_DebeIngresarUbicaciones,
                    wait
                );
                
                return;
            }

            // The user is resolved before saving so its ID is ready for EntregarRemito further
            // down.
            Usuario usr = SolicitarUsuarioSiCorresponde();

            // When the caller already saved the remito the save is skipped; a failed save stops
            // the delivery at this point.
            if (!remitoGuardadoEnPasoAnterior)
            {
                if (!Save(false, wait))
                {
                    return;
                }
            }

            // Printing applies only to the LoadingDock application, for a remito never printed
            // before and whose document type is not manual.
            if (App.ApplicationID == ApplicationID.LoadingDock && !this.Actual.FechaImpresion.HasValue && !this.Actual.TipoDocumento.Manual)
            {
                try
                {
                    Tuple<bool, MapeoImpresoraLocal> tuple = GetMapeoWithReportAndPrinter();
                    // A null tuple or a true Item1 ends the delivery here, without printing and
                    // without calling EntregarRemito.
                    if(tuple == null || tuple.Item1)
                    {
                        return;
                    }

                    this.Facade.PrintRemito(
                        this.Actual.ID,
                        this.App.SessionManager.POSid.Value,
                        tuple?.Item2,
                        false
                    );
                }
                catch (BusinessException ex)
                {
                    // A business error while printing is reported and the state refreshed, and the
                    // remito is not delivered.
                    ExceptionHandler.HandleException(ex, this);
                    this.UpdateEstado();
                    return;
                }
            }
            

            Facade.EntregarRemito(
                this.Actual.GetEntityID(),
                this.ListArticulos.ToList(),
                usr.GetEntityID()
            );

            // The form is closed and the same remito reopened for editing so the user sees its
            // state after delivery.
            this.Close(wait);
            var remitoEdit=App.OpenRemito(
                this.Actual,
                AccionRemito.Editar,
                this.ContainerWindow,
                true,
                wait,
                this.RemitoDeOMS
            );

            // Notifications from the reopened form are forwarded to this form's handlers, and one
            // notification is raised right away so listeners refresh once.
            remitoEdit.Notify += (o, isCreation, isRemoval, waitC) => { this.OnNotify(o, isCreation, isRemoval, waitC); };
            remitoEdit.OnNotify(wait);

            // Without the remito circuit the reopened form goes straight on to Enviar.
            if (!_UsaCircuitoRemitos)
            {
                remitoEdit.Enviar(wait);
            }   
        }

        /// <summary>
        /// The quantity is derived here: a null CantArticulo becomes 0, which the overload rejects
        /// with an exception. For wholesale sales it is multiplied by PacksMayorista, treated as 1
        /// when null: 3 packs of 12 give 36 units, while a non-wholesale 3 stays 3. Stock errors
        /// are checked after the add.
        /// </summary>
        private void AddArticulo(WaitCursorHelper wait)
        {
            if (NewArticulo == null)
                return;
            this.AddArticulo(
                wait,
                !this.CantArticulo.HasValue
            ? 0
            : !this.VentaMayoristaProducto
                    ? this.CantArticulo.Value
                    : Convert.ToDouble(
                        this.CantArticulo.Value * Convert.ToDouble(NewArticulo.PacksMayorista ?? 1)
                    ),
                NewArticulo,
                true,
                true
            );
            ChequearYMostrarErroresStock();
        }


        private void AddArticulo(WaitCursorHelper wait, double cant, SKUEmpresa sku, bool raiseOnAddArticulo, bool updateStock, long? IDPedidoSKU_UnidadesPendientes = null)
        {
            // A null SKU is ignored silently, while a zero quantity or an inactive product throws;
            // negative quantities pass.
            if (sku == null)
                return;
            if (cant == 0)
                throw new BusinessException("! Debe ingresar una cantidad <> 0", ExceptionType.UsuarioNoExiste);

            if (sku.ProductoEmpresa.Activo == false)
            {
                throw new BusinessException(
                    StringUtils.FormatString("! El articulo {0} esta inactivo", sku.CodigoInterno)
                    , ExceptionType.UsuarioNoExiste
                );
            }

            // A line already carrying this pending-units ID means that pending line was added
            // before, so it is not added twice.
            if (IDPedidoSKU_UnidadesPendientes != null)
            {
                if (this.ListArticulos.Where(x => x.IDPedidoSKU_UnidadesPendientes == IDPedidoSKU_UnidadesPendientes).Any())
                {
                    return;
                }
            }

            // Merging matches on SKUEmpresa equality and happens only when the state allows
            // modifying articles or the action is Controlar.
            ArticuloRemito _articulo = this.ListArticulos.FirstOrDefault(x => x.Linea.SKUEmpresa.Equals(sku));
            if (_articulo != null && (this.Estado.CanModifyArticulos || this.Accion == AccionRemito.Controlar))
            {
                // The target field depends on the action: CantidadRecibida for Recibir, Control
                // for Controlar and CantidadEnviar otherwise. For example, a line with
                // CantidadEnviar 5 plus 2 becomes 7.
                if (Accion == AccionRemito.Recibir)
                    _articulo.CantidadRecibida += cant;
                else if (Accion == AccionRemito.Controlar)
                    _articulo.Control += cant;
                else
                {
                    // OMS remitos accept no extra quantity, and the early return also skips
                    // OnAddArticulo, so the inputs are not cleared.
                    if (this.RemitoDeOMS)
                    {
                        return;
                    }
                    _articulo.CantidadEnviar += cant;
                    // The pending-units ID of the merged line is replaced by the latest one,
                    // including with null.
                    _articulo.IDPedidoSKU_UnidadesPendientes = IDPedidoSKU_UnidadesPendientes;
                    // The lot popup is shown again because the quantity to send changed.
                    ShowStockPorLotePopUp(_articulo, wait);
                }

                // IsAddingCant is set for every merge except control counting.
                _articulo.IsAddingCant = !(Accion == AccionRemito.Controlar);
            }
            else
            {
                // While the remito is still AEnviar no line limit is applied; in other states
                // AllowAddMoreLineasRemito must allow the new line first.
                if (this.Actual.EstadoRemito == EstadoRemito.AEnviar)
                {
                    if (RemitoDeOMS)
                    {
                        return;
                    }
                    AddNewArticulo(sku, cant, wait, updateStock, IDPedidoSKU_UnidadesPendientes);
                }
                else
                {
                    if (AllowAddMoreLineasRemito(wait))
                    {
                        if (RemitoDeOMS)
                        {
                            return;
                        }
                        AddNewArticulo(sku, cant, wait, updateStock, IDPedidoSKU_UnidadesPendientes);
                    }
                }
            }

            // Early returns above skip this call, so callers that pass false must clear or refresh
            // the inputs themselves.
            if (raiseOnAddArticulo)
                OnAddArticulo();
        }


        private void OnAddArticulo()
        {
            // The grid is marked modified and NewArticulo cleared with a binding notification so
            // the SKU selector empties.
            this.SetModified(this.GrdArticulos);

            // Limpiar datos
            NewArticulo = null;
            RaisePropertyChanged(this, x => x.NewArticulo);
            // Outside reception the quantity resets to 1 and is selected so the next typed number
            // replaces it.
            if (Accion != AccionRemito.Recibir)
            {
                this.CantArticulo = 1;
                this._cant.Focus();
                this._cant.Select(0, this._cant.Text.Length);
            }
            // Refrescar los datos de la grilla
            try
            {
                ArticulosView.BestFitColumns();
                GrdArticulos.RefreshData();
                SetColumnsVisibility();
            }
            catch
            {
            }
        }


        /// <summary>
        /// True only while auditing a remito in ConDiferenciasResueltas and when the audit
        /// permission flag is set.
        /// </summary>
        private bool CanResolverDiferencias
        {
            get
            {
                return
                    Accion == AccionRemito.Auditar
                    && Actual.EstadoRemito == EstadoRemito.ConDiferenciasResueltas
                    && tienePermisoAuditoriaRemitos
                ;
            }
        }

        private bool AllowAddMoreLineasRemito(WaitCursorHelper wait)
        {
            // The limit counts lines, not units: a null document type or a CantLineasFormulario of
            // 0 means no limit. With a limit of 20 and 20 lines, an error is shown and false is
            // returned.
            if (this.TipoDocumento != null && this.TipoDocumento.CantLineasFormulario != 0 && ListArticulos.Count >= this.TipoDocumento.CantLineasFormulario)
            {
                MessageHandler.ShowErrorMessage(
                    ContainerWindow,
                    StringUtils.FormatString(Labels.RemitoEdit_MaxLineasAlcanzado, this.TipoDocumento.CantLineasFormulario),
                    wait
                );
                return false;
            }

            return true;
        }

        private void AddNewArticulo(SKUEmpresa skuEmp, double cant, WaitCursorHelper wait, bool updateStock, long? IDPedidoSKU_UnidadesPendientes = null)
        {
            if (cant == 0)
                throw new BusinessException("! Debe ingresar una cantidad <> 0", ExceptionType.UsuarioNoExiste);

            if (skuEmp.ProductoEmpresa.Activo == true)
            {
                // The Facade builds the line from the origin branch, the SKU, this remito and the
                // quantity; cant is what is sent or controlled.
                RemitoLinea l = Facade.CreateRemitoLinea(
                    this.SucursalOrigen,
                    skuEmp,
                    this.Actual,
                    cant, // Articulo a Enviar o Controlar
                    PrincipalBase.AllCategoriasProducto,
                    this._QueryHelper
                );

                // The wrapper receives ListArticulos, but it is appended to that list only at the
                // end, after the lot popup.
                ArticuloRemito _ArtRemitoNuevo = new ArticuloRemito(l, this.ListArticulos);
                _ArtRemitoNuevo.IDPedidoSKU_UnidadesPendientes = IDPedidoSKU_UnidadesPendientes;
                
                    //Agregado imagenes de artículos
                if (!(l.SKUEmpresa?.ProductoEmpresa?.Producto?.ImagenPrincipal?.IDImagen == null))
                {
                    long idimagen = l.SKUEmpresa.ProductoEmpresa.Producto.ImagenPrincipal.IDImagen;
                    string url = Facade.GetURLImage(new EntityID<Imagen>(idimagen));
                    l.SKUEmpresa.ProductoEmpresa.Producto.ImagenPrincipal.ImageURL = url;
                }


                // When controlling, a new line starts with Control 1 and CantidadEnviar 0,
                // whatever cant was.
                if (this.Accion == AccionRemito.Controlar)
                {
                    _ArtRemitoNuevo.Control = 1;
                    _ArtRemitoNuevo.CantidadEnviar = 0;
                }

                // Without an origin deposit an empty ConsultaStock is used instead of querying
                // stock.
                if (updateStock)
                {
                    // Actualizar StocksLote / StockActual
                    ConsultaStock consultaStock = (this.Actual.DepositoOrigen != null) ? Facade.GetConsultaStockSKUEmpresaEnDeposito(skuEmp, this.Actual.DepositoOrigen.ID, true, this._QueryHelper) : new ConsultaStock();

                    this.UpdateStockActual(
                        _ArtRemitoNuevo,
                        consultaStock,
                        wait
                    );
                }
                
                ShowStockPorLotePopUp(_ArtRemitoNuevo, wait);

                this.ListArticulos.Add(_ArtRemitoNuevo);
            }
            else
            {                
                throw new BusinessException(
                    StringUtils.FormatString("! El articulo {0} esta inactivo", skuEmp.CodigoInterno)
                    , ExceptionType.UsuarioNoExiste
                );
            }
        }

        /// <summary>
        /// Builds the article from stock results fetched in advance; the first ConsultaStock whose
        /// IDSkuEmpresa matches is used, and null is passed when none match.
        /// </summary>
        private ArticuloRemito MakeArticuloRemito(RemitoLinea l, List<ConsultaStock> consultasStocks, WaitCursorHelper wait)
        {
            ArticuloRemito a = new ArticuloRemito(l, this.ListArticulos);

            var consultaStock = consultasStocks
                .Where(x => x.IDSkuEmpresa == l.IDSKUEmpresa)
                .FirstOrDefault();

            this.UpdateStockActual(
                a,
                consultaStock,
                wait
            );

            return a;
        }

        private Visibility Visible(bool b)
        {
            return b ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Removal needs a selected article and a state that allows modifying articles; during
        /// Recibir only lines with nothing to send can be removed.
        /// </summary>
        private void EnableRemoveArticulo(ArticuloRemito a)
        {
            bRemoveArticulo.IsEnabled = a != null && this.Estado.CanModifyArticulos && (Accion != AccionRemito.Recibir || a.CantidadEnviar == 0);
        } 

        private void SetManualPreImpreso(Remito actual)
        {
            // Only new remitos with a manual document type get a preprinted number: series and
            // number are reset to null and 0, then filled from the next number for the session's
            // POS.
            if (actual != null && actual.IsNewEntity() && actual.TipoDocumento != null && actual.TipoDocumento.Manual)
            {
                //Fac_Manual_Preimpreso
                actual.SerieInterna = null;
                actual.NumeroInterno = 0;

                if (this.App.SessionManager.POSid.HasValue)
                {
                    SerieNumero serieNumero = Facade.GetSiguienteNumeroPreimpreso(
                        actual.TipoDocumento.GetEntityID(),
                        new EntityID<POS>(this.App.SessionManager.POSid.Value),
                        null
                    );

                    // Without a POS in the session, or with no number returned, the series stays
                    // null and the number 0.
                    if (serieNumero != null)
                    {
                        actual.SerieInterna = serieNumero.Serie;
                        actual.NumeroInterno = serieNumero.Numero;
                    }
                }
            }
        }

        private void SetWindowColors()
        {
            // Manual document types get the ManualBg brush; otherwise the background is cleared so
            // a previous highlight does not remain after the type changes.
            if (this.Actual != null && this.Actual.TipoDocumento != null && this.Actual.TipoDocumento.Manual)
            {
                // La grilla necesita un Background explicito
                GridContainer.Background = FindResource("ManualBg") as SolidColorBrush;
            }
            else
            {
                GridContainer.Background = null;
            }
        }

        private void ShowStockPorLotePopUp(ArticuloRemito articuloRemito, WaitCursorHelper wait = null)
        {
            // Non-lot products do nothing here, including no grid refresh.
            if (articuloRemito.Linea.SKUEmpresa.ProductoEmpresa.Producto.UsaLote)
            {
                // With a quantity of exactly 1 a single serial or lot is typed in, and TextoLote
                // is set only if that dialog is confirmed. Any other quantity opens SeleccionLote
                // for this article.
                if (articuloRemito.CantidadEnviar == 1)
                {
                    // Ingreso del número de serie/lote si la cantidad es 1.
                    var ingLote = new IngresoNumeroSerie(this.App, articuloRemito.Linea.SKUEmpresa.ProductoEmpresa.Producto.ID);
                    if (ingLote.ShowWindowDialog().GetValueOrDefault())
                    {
                        var lote = ingLote.SerieLote;
                        articuloRemito.Linea.TextoLote = lote;
                    }
                }
                else
                {
                    SeleccionLote win = new SeleccionLote(articuloRemito, false, wait);
                    win.ShowDialog();
                }
                
                this.GrdArticulos.RefreshData();
            }
        }

        private void infoLote_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var articulo = this.GrdArticulos.GetFocusedRow() as ArticuloRemito;
                // Only the focused row is used, and only if its product uses lots.
                if (articulo != null && articulo.Linea.SKUEmpresa.ProductoEmpresa.Producto.UsaLote)
                    this.ShowStockPorLotePopUp(articulo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void ViewMayor_ItemClick(object sender, ItemClickEventArgs e)
        {
            var a = (ArticuloRemito)this.GrdArticulos.GetFocusedRow();
            bool deposito;
            // The deposit choice, where true means origin, is made before the focused row is
            // checked.
            if (this.Actual.DepositoDestino == null)
            {
                // No hay depósito destino ⇒ usar Origen 
                deposito = true;
            }
            else if (this.App.SessionManager.Sucursal == null)
            {
                // Sesión Adm por sucursal ⇒ preguntar depósito origen/destino
                var depOrigen = this.Actual.DepositoOrigen.NombreConSucursal;
                var depDestino = this.Actual.DepositoDestino.NombreConSucursal;
                // With no branch in the session the user picks between origin and destination;
                // confirming means origin.
                deposito = MessageHandler.ShowConfirmationMessage(ContainerWindow, Res.RemitoEdit_ViewMayor_SelectDeposito, null, depOrigen, depDestino);
            }
            else
            {
                // sesión por sucursal ⇒ usar el depósito de origen si es la sucursal del remito
                deposito = this.App.SessionManager.Sucursal.Equals(this.Actual.Sucursal);
            }
            if (a == null)
                return;
            using (WaitCursorHelper wait = WaitCursor())
            {
                this.App.OpenMayorArticulo(
                    this.ContainerWindow,
                    a.Linea.SKUEmpresa.GetEntityID(),
                    deposito ? this.Actual.DepositoOrigen.GetEntityID() : this.Actual.DepositoDestino.GetEntityID(),
                    this.Actual.FechaDocumento,
                    wait
                );
            }
        }

        private void PrintPreviewGrid_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                TipoReporte tipoReporte = TipoReporte.Remito;
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    IReporteLayout reporteLayout = null;
                    // Remito layouts are sorted by name. A single layout is used directly, several
                    // prompt a choice, and none raises a programming error.
                    List<IReporteLayout> reporteLayouts = this.Facade.GetAllReprteLayout(null, tipoReporte).OrderBy(r => r.Nombre).ToList();
                    if (reporteLayouts.Count == 1)
                    {
                        reporteLayout = reporteLayouts.First();
                    }
                    else if (reporteLayouts.Count > 1)
                    {
                        var win = new Controls.MessageInputPopup(Res.RemitosLayoutSelection_Title);
                        win.AddComboField(EntitiesFields.Entity_Remito, null, true, reporteLayouts, "Nombre");
                        if (win.ShowWindowDialog(wait).GetValueOrDefault())
                        {
                            reporteLayout = (IReporteLayout)win.GetFieldValue(EntitiesFields.Entity_Remito);
                        }

                    }
                    else
                    {
                        throw new ErrorDeProgramacionException("No hay reportes para el tipo " + tipoReporte);
                    }

                    // A cancelled layout choice ends the preview silently.
                    if (reporteLayout == null)
                        return;
                    XtraReport xtraReporte = ReportHelper.GetXtraReport(reporteLayout);
                    if (xtraReporte != null)
                    {
                        // The report gets a one-item list holding the selection data for this
                        // remito's ID.
                        var dataSelection = this.Facade.GetRemitosByFilter(new EntityID<Remito>(this.Actual.ID)).FirstOrDefault();
                        var listDatos = new List<RemitoSelectionData>() { dataSelection };

                        xtraReporte.DataSource = listDatos;

                        XRLabel xrlabel = new XRLabel();
                        xrlabel.Text = "*** NO FISCAL***";
                        xrlabel.CanGrow = false;
                        xrlabel.WordWrap = false;
                        xrlabel.AutoWidth = true;
                        xrlabel.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                        xrlabel.Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);
                        xrlabel.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Bottom;

                        xtraReporte.Bands[DevExpress.XtraReports.UI.BandKind.TopMargin].Controls.Add(xrlabel);
                        // Every other top-margin control is moved down by the label's height so
                        // nothing overlaps it: a control at Y 10 under a label 25 high ends at Y
                        // 35.
                        foreach (XRControl r in xtraReporte.Bands[DevExpress.XtraReports.UI.BandKind.TopMargin].Controls)
                        {
                            if (r != xrlabel)
                            {
                                r.LocationF = new System.Drawing.PointF(r.LocationF.X, r.LocationF.Y + xrlabel.HeightF);
                            }
                        }

                        xtraReporte.CreateDocument();
                        xtraReporte.ShowPreviewDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void bDividir_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // Splitting is rejected for OMS remitos and for anything but an editable BORRADOR
                // remito.
                if (RemitoDeOMS)
                {
                    throw new BusinessException("No se puede dividir un Remito de OMS", ExceptionType.UsuarioNoExiste);
                }
                if (!IsEditable || Actual.EstadoRemito != EstadoRemito.BORRADOR)
                    throw new BusinessException("Sólo se puede dividir un Remito pendiente que se esté editando", ExceptionType.UsuarioNoExiste);
                using (WaitCursorHelper wait = WaitCursor())
                {
                    // Lines are grouped by the barcode of the internal code; any barcode seen more
                    // than once blocks the split and is listed in the message, joined with "|".
                    var repetidos = Actual.Lineas.GroupBy(x => x.SKUEmpresa.CodigoInterno.CodigoBarras).Where(x => x.Count() > 1).Select(x => x.Key);
                    if (repetidos.Any())
                    {
                        throw new BusinessException(StringUtils.FormatString("No es posible dividir el remito porque tiene artículos repetidos: {0}", StringUtils.Flatten(repetidos, "|")), ExceptionType.UsuarioNoExiste);
                    }
                    DividirRemito d = new DividirRemito(Actual, ListArticulos, App);
                    // Only when the split popup is confirmed is the send total recomputed, lines
                    // left with zero to send removed and the remito saved.
                    if (d.ShowPopup(this.ContainerWindow, wait))
                    {
                        var totalArticulosEnviar = ListArticulos.SumIfAny(x => x.CantidadEnviar);
                        this.TotalArticulosEnviar = totalArticulosEnviar;

                        // Iterating over a ToList copy lets lines be removed from ListArticulos
                        // inside the loop.
                        foreach (var a in ListArticulos.ToList())
                        {
                            if (a.CantidadEnviar == 0)
                                ListArticulos.Remove(a);
                        }
                        RaisePropertyChanged("TotalArticulosEnviar");
                        GrdArticulos.RefreshData();
                        this.Save_Click(null, null);
                        MessageHandler.ShowInformationMessage(ContainerWindow, "Se ha generado un nuevo Remito por la diferencia de Unidades", wait);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }

        private void bReiniciarControl_ItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every control count goes back to 0; the quantities to send and receive stay as
                // they are.
                foreach (var item in ListArticulos)
                {
                    item.Control = 0;
                }
                this.MainGrid.RefreshData();
            }
            catch (Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }
        
    }
}
