/*
 * Manages the article lines of a remito edit form: adding SKUs by import from another document, by
 * multi-selection popup or by code lookup, switching the remito type, and refreshing stock and
 * location data for the lines. The add paths share one order: lines are added to ListArticulos
 * first, then UpdateStocksActual runs once for just the affected SKUs, then OnAddArticulo is
 * raised. Stock figures come from Actual.DepositoOrigen, so stock and location refreshes do
 * nothing until an origin deposit is set. All Facade queries share _QueryHelper.
 */
using MileLio.Commons.Utils;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Util;
using MileLio.Entities;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Common.BL.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Entities;
using System.ComponentModel;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI.Interfaces;
using DevExpress.Xpf.Editors.Settings;

namespace MileLio.Commons.UI.Stock {
    /// <summary>
    /// Interaction logic for RemitoEdit.xaml
    /// </summary>
    public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged {

        #region Eventos

        /// <summary>
        /// Copies lines from another document into this remito. GetLineas may return null or empty,
        /// for example when the user cancels, and then nothing is added.
        /// </summary>
        private void bImportArt_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e) {
            try {
                using (WaitCursorHelper wait = WaitCursor()) {
                    List<ImportSKUsFromDocumento.Linea> lineas = ImportSKUsFromDocumento.GetLineas(App, ContainerWindow, wait);
                    if (lineas == null || lineas.Count == 0) return;
                    var lineasBuscar = lineas.Select(x => new { idSKUEmpresa = x.idSKUEmpresa, cantidad = x.cantidad }).ToList();
                    // Loads every SKU in one query and keys the result by ID. If an imported ID is
                    // missing from the result, the lookup below throws, and the catch hands the
                    // exception to ExceptionHandler.
                    Dictionary<long, SKUEmpresa> dictSKUEmpresa = Facade.GetSKUsEmpresaByIDs(lineasBuscar.Select(x => new EntityID<SKUEmpresa>(x.idSKUEmpresa)).ToList(), true, this._QueryHelper, false).ToDictionary(x => x.ID);
                    foreach (var linea in lineasBuscar) AddArticulo(wait, Convert.ToInt32(linea.cantidad), dictSKUEmpresa[linea.idSKUEmpresa], true, false);
                    List<long> idsSKU = dictSKUEmpresa.Select(x => x.Key).ToList();
                    // Stock is refreshed once after all lines are added and only for the imported
                    // SKUs, not once per AddArticulo call.
                    UpdateStocksActual(this.ListArticulos.Where(x => idsSKU.Contains(x.Linea.IDSKUEmpresa)).ToList(), wait);
                    OnAddArticulo();
                }
            } catch (Exception ex) {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        /// <summary>
        /// Always returns null because selected SKUs are added to the list here rather than handed
        /// back. In Controlar mode the user is shown an error instead of the popup.
        /// </summary>
        private object SearchArticuloClick(WaitCursorHelper wait) {
            if (Accion == MileLio.Commons.UI.Interfaces.AccionRemito.Controlar) {
                MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.RemitoEdit_ControlNegation, wait);
                return null;
            }
            SKUEmpresaSelection sel = SingletonEntitySelectionWindow<SKUEmpresa, SKUEmpresaSelection>.GetMulti(this.App, wait, false);
            if (sel.ShowPopup(ContainerWindow, wait)) {
                bool duplicados = false;
                var ugestion = Commons.UI.BaseWindows.PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
                var calidades = Commons.UI.BaseWindows.PrincipalBase.SKUFilterCalidadesHabilitadas;

                // Fetches all selected SKUs in one call; each selection is then matched to its SKU
                // in memory.
                List<SKUEmpresa> lstSKU = Facade.GetSKUsEmpresaByIDs(sel.SelectedItemsList.Select(x => x.GetSelectionEntityID()).ToList(), true, this._QueryHelper, true);
                foreach (SKUEmpresaSelectionData seleccionado in sel.SelectedItemsList) {
                    // A SKU already on the remito is skipped and only noted, so a single
                    // information message follows the loop instead of one per duplicate.
                    if (this.ListArticulos.Any(x => seleccionado.ID == x.Linea.SKUEmpresa.IDSKUEmpresa)) {
                        duplicados = true;
                        continue;
                    }
                    SKUEmpresa skuEmpresa = lstSKU.Where(x => x.IDSKUEmpresa == seleccionado.ID).FirstOrDefault();
                    if (skuEmpresa == null) throw new ErrorDeProgramacionException("No se encontró el SKUEmpresa con ID: " + seleccionado.ID);
                    // Quantity is CantArticulo, multiplied by PacksMayorista for wholesale sales.
                    // For example, CantArticulo 3 with 12 packs gives 36, with null packs 3 × 1 =
                    // 3, and a null CantArticulo gives 0.
                    double cant = this.CantArticulo != null ? ((this.VentaMayoristaProducto) ? (double)(this.CantArticulo * (skuEmpresa.PacksMayorista??1)) : (double)this.CantArticulo) : 0;
                    // Except when receiving, the line limit is checked before each add. A break
                    // skips the remaining selections, but the stock refresh and OnAddArticulo
                    // still run for what was added.
                    if (this.Accion != AccionRemito.Recibir && !AllowAddMoreLineasRemito(wait)) break;
                    AddNewArticulo(skuEmpresa, cant, wait, false);
                }
                UpdateStocksActual(this.ListArticulos.Where(x => sel.SelectedItemsList.Select(y => y.ID).ToList().Contains(x.Linea.IDSKUEmpresa)).ToList(), wait);
                if (duplicados) MessageHandler.ShowInformationMessage(this.ContainerWindow, Commons.UI.Properties.Labels.ArticulosDuplicados, wait);
                OnAddArticulo();
                return null;
            }
            return null;
        }

        /// <summary>
        /// Resolves a code in this order: a barcode match returns its SKU; otherwise an internal
        /// code or GTIN product with one SKU returns that SKU; otherwise the user picks SKUs in a
        /// popup, they are added here, and null is returned. AvoidNotFoundMessage stays false only
        /// when no product matches, so a null from the popup or cancel paths does not show a
        /// not-found message.
        /// </summary>
        private object SearchArticuloByCode(string code, WaitCursorHelper wait) {
            _artSelection.AvoidNotFoundMessage = false;

            var ugestion = Commons.UI.BaseWindows.PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
            var calidades = Commons.UI.BaseWindows.PrincipalBase.SKUFilterCalidadesHabilitadas;

            SKUEmpresa sKUEmpresa = Facade.GetSKUEmpresaByCodigoBarras(code, calidades, ugestion, true, _QueryHelper);
            if (sKUEmpresa != null) return sKUEmpresa;

            ProductoEmpresa search = Facade.GetProductoEmpresaByCoditoInternoOrGTIN(code, true, _QueryHelper);
            if (search == null) return null;

            // With fewer than four SKUs loaded, the collection is force-loaded before the
            // single-SKU check below counts it.
            if (search.SKUsEmpresa.Count < 4) Facade.LoadPropertiesForced(search, _QueryHelper, x => x.SKUsEmpresa);
            if (search.SKUsEmpresa.Count == 1) {
                return Facade.GetSKUEmpersaForFacturacion(search.SKUsEmpresa.First().GetEntityID(), null, calidades, ugestion, false, this._QueryHelper);
            }


            // The origin deposit's branch is passed to the popup; it stays null when no origin
            // deposit is chosen.
            EntityID<Sucursal> idSucursalOrigen = null;
            if (this.Actual.DepositoOrigen != null) idSucursalOrigen = this.Actual.DepositoOrigen.Sucursal.GetEntityID();
            SkuOfProductoSelection sel = new SkuOfProductoSelection(this.App, search, AgregarProductosPorGrilla.POR_DEFECTO, idSucursalOrigen, false, true);
            if (sel.ShowPopup(ContainerWindow, wait)) {
                SKUEmpresa retorno = null;
                foreach (SkuOfProductoSelection.SKUClass seleccion in sel.LstSelectedSKUEmpresa) {
                    // Each picked SKU is fetched again by its internal code through the barcode
                    // lookup with the same quality and management-unit filters.
                    retorno = Facade.GetSKUEmpresaByCodigoBarras(seleccion.SKU.CodigoInterno, calidades, ugestion, true, _QueryHelper);
                    // A multiple selection uses each SKU's quantity from the popup; a single
                    // selection uses CantArticulo, or 0 when it is null.
                    double cant = (sel.SeleccionMultiple) ? seleccion.CantidadSeleccionada : (this.CantArticulo != null ? (double)this.CantArticulo : 0);                    
                    AddArticulo(wait, cant, retorno, true, true);
                }

                if (sel.LstSelectedSKUEmpresa.Any()) _artSelection.AvoidNotFoundMessage = true;
                return null;
            }
            _artSelection.AvoidNotFoundMessage = true;
            return null;
        }

        /// <summary>
        /// Adjusts the form to the chosen remito type. It returns false only when A_CLIENTE is
        /// refused, leaving everything unchanged; it returns true when the destination combo or
        /// entity is not there yet. Each case sets the destination branch lookup, clears the data
        /// of the side that no longer applies, and switches visibility and validation between the
        /// deposit/branch fields and the client button.
        /// </summary>
        private bool UpdateTipoRemito(Remito actualEntity) {
            if (this.CmbDepositoDestino == null || actualEntity == null) return true;

            switch (this.TipoRemito) {
                case TipoRemito.INTERNO:
                    // Internal transfers can go only to the session company's branches that are
                    // not consignment branches.
                    SucursalDestinoLookup = this.AllSucursales.Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID && !x.EsConsignacion).ToList();
                    RaisePropertyChanged(this, x => x.SucursalDestinoLookup);
                    actualEntity.Cliente = null;
                    ItemDepositoDestino.Visibility = ItemSucursalDestino.Visibility = System.Windows.Visibility.Visible;                    
                    ItemCliente.Visibility = BtnCliente.Visibility = System.Windows.Visibility.Collapsed;

                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbSucursalDestino, true);
                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbDepositoDestino, true);
                    BtnCliente.Required = false;
                    break;
                case TipoRemito.A_CLIENTE:
                    // A client remito is allowed only when the document type's destination is
                    // CLIENTE or NODETERMINADO. The error message shows the value that blocked it.
                    if (TipoDocumento.TipoDocumentoRemitoDestino != TipoDocumentoRemitoDestino.CLIENTE && TipoDocumento.TipoDocumentoRemitoDestino != TipoDocumentoRemitoDestino.NODETERMINADO) {
                        MileLio.Commons.Utils.MessageHandler.ShowErrorMessage(this.ContainerWindow, StringUtils.FormatString(Properties.Labels.RemitoEdit_TipoRemito_NoCliente, TipoDocumento.TipoDocumentoRemitoDestino));
                        return false;
                    }
                    actualEntity.DepositoDestino = null;
                    this.SucursalDestino = null; RaisePropertyChanged(this, x => x.SucursalDestino);

                    ItemDepositoDestino.Visibility = ItemSucursalDestino.Visibility = System.Windows.Visibility.Collapsed;                    
                    ItemCliente.Visibility = BtnCliente.Visibility = System.Windows.Visibility.Visible;
                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbSucursalDestino, false);
                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbDepositoDestino, false);
                    BtnCliente.Required = true;
                    break;
                case TipoRemito.CONSIGNACION:
                    // Consignment uses the session company's consignment branches only. The client
                    // is hidden here but not cleared.
                    SucursalDestinoLookup = this.AllSucursales.Where(x => x.IDEmpresa == App.SessionManager.Empresa.ID && x.EsConsignacion).ToList();
                    RaisePropertyChanged(this, x => x.SucursalDestinoLookup);
                    BtnCliente.Visibility = System.Windows.Visibility.Collapsed; 
                    ItemCliente.Visibility = BtnCliente.Visibility = System.Windows.Visibility.Collapsed;
                    ItemDepositoDestino.Visibility = ItemSucursalDestino.Visibility = System.Windows.Visibility.Visible;
                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbSucursalDestino, true);
                    MileLio.Commons.UI.UIHelper.SetValidationRulesActive(CmbDepositoDestino, true);
                    BtnCliente.Required = false;
                    break;
            }
            // The address update is skipped while Actual is being raised.
            if (!this._IsRaisingActual) UpdateDireccion();
            if (Actual != null) base.RaiseActualChanged(null);
            return true;
        }

        #endregion

        #region Metodos auxiliares

        /// <summary>
        /// Sets StockActualReal to the deposit quantity and StockActual to the deposit quantity
        /// minus reservations; both are 0 without a stock row. For some remito states, the line's
        /// own CantidadEnviar is added back. For example, deposit 10, reserved 4, sending 3, state
        /// NODEFINIDO gives real 10 and StockActual 6 + 3 = 9.
        /// </summary>
        private void UpdateStockActual(ArticuloRemito articulo, ConsultaStock stock, WaitCursorHelper wait) {
            if (Actual == null || Actual.DepositoOrigen == null) return;            
            
            articulo.StockActualReal = stock == null ? 0 : stock.CantDeposito;
            articulo.StockActual = stock == null ? 0 : stock.CantDeposito - stock.CantReservada;
            
            if (stock == null) return;
            // Adds back in three cases: NODEFINIDO; Desgenerado from OMS; or Desgenerado, not OMS,
            // on a saved remito whose line already has an ID.
            bool actualizarstock = (Actual.EstadoRemito == Commons.Utils.EstadoRemito.NODEFINIDO) ||
                    (Actual.EstadoRemito == Commons.Utils.EstadoRemito.Desgenerado && RemitoDeOMS) ||
                    (Actual.EstadoRemito == Commons.Utils.EstadoRemito.Desgenerado && !Actual.IsNewEntity() && articulo.Linea.IDRemitoLinea != 0 && RemitoDeOMS == false);
            if (actualizarstock) {
                articulo.StockActual += articulo.CantidadEnviar;                
            }            
        }

        /// <summary>
        /// Fetches stock for all given articles in one query. Articles with no returned row keep
        /// their previous figures, because UpdateStockActual is not called for them.
        /// </summary>
        private void UpdateStocksActual(List<ArticuloRemito> articulos, WaitCursorHelper wait) {
            if (Actual == null || Actual.DepositoOrigen == null) return;
            if (articulos != null && articulos.Any()) {
                var items = articulos.Select(x => new SKUEmpresaSelectionData() { ID = x.Linea.SKUEmpresa.ID }).ToList();
                var result = Facade.GetConsultaStockSKUEmpresaEnDeposito(items, Actual.DepositoOrigen.ID, true, withIncompletos: false, queryHelper: this._QueryHelper);
                foreach (var stock in result) {
                    // Matches each stock row to an article by SKU ID. First throws if a row's SKU
                    // is not among the given articles.
                    var art = articulos.First(x => x.Linea.SKUEmpresa.ID == stock.SKUEmpresaData.ID);
                    UpdateStockActual(art, stock, wait);
                }
            }
        }

        /// <summary>
        /// Runs only when remitting with an origin deposit. It empties and refills _AllUbicaciones
        /// in place with the active locations of the distinct SKUs on the remito's lines, so no
        /// locations from an earlier deposit or line set remain.
        /// </summary>
        private void UpdateUbicaciones(WaitCursorHelper wait) {
            if (Actual == null || Actual.DepositoOrigen == null || Accion != AccionRemito.Remitir) return;
            this._AllUbicaciones.Clear();
            var idsSKUs = this.Actual.Lineas.Select(x => x.IDSKUEmpresa).Distinct().ToList();
            Facade.GetAllDepositoUbicacionesActivas(Actual.DepositoOrigen.IDDeposito, idsSKUs, this._QueryHelper).ForEach(x => this._AllUbicaciones.Add(x));
        }
        #endregion

    }    
}
