/*
 * Button, link and grid event handlers for the remito (delivery note) edit form. Each handler runs
 * inside a try/catch that passes failures to HandleException, and most of them wrap their work in
 * a WaitCursor. Several handlers switch the form's Accion and then call RaiseActualChanged so the
 * form redraws for the new mode (Auditar, Recibir, Remitir). Confirm and deliver paths first pass
 * CheckRemitirSinStock, then call AccionConfirmar or Entregar, and may invoice straight away. In
 * Remitir mode, the focus handler fills the location lookups from _AllUbicaciones for either the
 * focused line or the focused product group, and the other-location popup feeds back into that
 * same lookup.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.UI.Controls;
using MileLio.Entities;
using ArticuloRemito = MileLio.Common.BL.Model.ArticuloRemito;
using Sucursal = MileLio.Entities.Sucursal;
using MileLio.Commons.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Common.BL.Model.Filters;
using DevExpress.Xpf.Editors.Settings;
using System.Collections;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using MileLio.Commons.UI.Popups;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Interaction logic for RemitoEdit.xaml
    /// </summary>
    public partial class RemitoEdit : EntityEditForm<Remito>
    {
        #region Event Handlers

        /// <summary>
        /// Only edits to Linea.CantidadEnviar re-run the stock check and full grid refresh; every
        /// edit, including that one, then marks the form modified and refreshes the focused row and
        /// the totals.
        /// </summary>
        private void ArticulosView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            try
            {
                // The column is matched by its FieldName string, so a changed binding path would
                // silently skip the stock check.
                if (e.Column.FieldName=="Linea.CantidadEnviar")
                {
                    ChequearYMostrarErroresStock();
                    // RefreshData runs after the check so every row, not just the edited one,
                    // redraws with whatever the check changed.
                    GrdArticulos.RefreshData();
                }

                this.GrdArticulos.SetModified(e, this);
                GrdArticulos.RefreshRow(GrdArticulos.View.FocusedRowHandle);                
                GrdArticulos.UpdateTotalSummary();
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Rebuilds the per-mode editing state each time grid focus moves, whether to a line or to
        /// a product group row.
        /// </summary>
        private void ArticulosView_FocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            try
            {
                var linea = GridControlHelper.GetFocusedItem<ArticuloRemito>(GrdArticulos);
                // A null line returns early except in Remitir, because there focus can rest on a
                // product group row whose location lookup is still built below; the Auditar and
                // Editar branches dereference linea and rely on this guard.
                if (linea == null && this.Accion != AccionRemito.Remitir)
                    return;
                switch (Accion)
                {
                    // The difference-action combo is editable only when the line has a difference.
                    // Its items depend on the direction: sent 10 and received 12 gives
                    // CantidadEnviada < CantidadRecibida, so _enviadaMenorRecibidaLookup is used.
                    case AccionRemito.Auditar:
                        var col = this.ColAccionDif;
                        var settings = col.EditSettings as ComboBoxEditSettings;
                        if (linea.Linea.Diferencia == 0)
                        {
                            col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                            settings.ItemsSource = null;
                        }
                        else
                        {
                            col.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                            if (linea.Linea.CantidadEnviada < linea.Linea.CantidadRecibida)
                                settings.ItemsSource = _enviadaMenorRecibidaLookup;
                            else settings.ItemsSource = _enviadaMayorRecibidaLookup;
                        }
                        break;

                    case AccionRemito.Recibir:
                        break;
                    case AccionRemito.Editar:
                        // Splitting is enabled only while remitting and only when more than one
                        // unit is to be sent, so a line with CantidadEnviar 1 cannot be split.
                        if(_remitiendo)
                            this.bSplit.IsEnabled = linea.CantidadEnviar > 1;
                        break;
                    case AccionRemito.Remitir:
                        if (linea != null)
                        {
                            // The per-line lookup items are created once from _AllUbicaciones and
                            // kept in the resource's Source; later focus changes only rewrite the
                            // Visibility and Content of those same items.
                            IEnumerable collection = (this.Resources["ubicacionSKULineaLookup"] as CollectionViewSource).Source as IEnumerable;
                            if (collection == null)
                            {
                                var list = new List<ComboBoxEditItem>();
                                _AllUbicaciones.ForEach(x => list.Add(new ComboBoxEditItem() { Tag = x }));
                                collection = list;
                                (this.Resources["ubicacionSKULineaLookup"] as CollectionViewSource).Source = collection;
                            }

                            // Collects, across all locations, the stock entries of the focused
                            // line's SKU that have a positive quantity.
                            var allUbicacionesDelSKU = new List<SKUEmpresaUbicacion>();
                            _AllUbicaciones
                                .Select(x => x.SKUsEmpresa.Where(y => (y.Cantidad > 0) && (y.IDSKUEmpresa == linea.Linea.SKUEmpresa.ID)))
                                .ToList().ForEach(x => allUbicacionesDelSKU.AddRange(x));
                            var allUbicacionesDepositoOrigen = allUbicacionesDelSKU.Select(x => x.Ubicacion);
                            foreach (ComboBoxEditItem item in collection)
                            {
                                var u = item.Tag as DepositoUbicacion;
                                var isVisible = allUbicacionesDepositoOrigen.Contains(u);
                                // Locations the user picked through the other-location popup are
                                // kept in UbicacionesSinStockAdded and stay visible even when they
                                // hold no stock of this SKU.
                                if (!linea.UbicacionesSinStockAdded.Contains(u.ID))
                                    item.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
                                else
                                    item.Visibility = Visibility.Visible;
                                
                                if (isVisible)
                                {
                                    var skuu = u.SKUsEmpresa.Single(x => x.IDSKUEmpresa == linea.Linea.SKUEmpresa.ID);
                                    // A location holding stock is labeled with its text followed
                                    // by the SKU quantity in parentheses; the others get the
                                    // no-stock label instead.
                                    item.Content = u.ToString() + " (" + skuu.Cantidad.ToString() + ")";
                                }
                                else
                                    item.Content = u.ToString() + " (" + Labels.SKUEmpresaUbicacion_SinStock + ")";
                            }
                        }

                        // When a product group row is focused, the group lookup lists only
                        // locations holding stock of every SKU in that group.
                        Producto focusedProducto = GridControlHelper.GetFocusedGroup<Producto>(GrdArticulos);
                        if (focusedProducto != null)
                        {
                            var skusDelGrupo = ListArticulos.Where(x => x.Linea.SKUEmpresa.SKU.Producto.Equals(focusedProducto))
                                                            .Select(x => x.Linea.IDSKUEmpresa).ToList();
                            var allUbicacionesDelGrupo = new List<SKUEmpresaUbicacion>();
                            _AllUbicaciones
                                .Select(x => x.SKUsEmpresa.Where(y => (y.Cantidad > 0) && (skusDelGrupo.Contains(y.IDSKUEmpresa))))
                                .ToList().ForEach(x => allUbicacionesDelGrupo.AddRange(x));

                            var ubicaciones = new List<DepositoUbicacion>();
                            foreach (var ubi in allUbicacionesDelGrupo)
                            {
                                var exist = true;
                                foreach (var idSKUEmpresa in skusDelGrupo)
                                {
                                    // Works as an intersection test. With group SKUs 1 and 2, a
                                    // location that has positive quantity of SKU 1 only fails on
                                    // SKU 2 and is dropped.
                                    exist = exist && ubi.Ubicacion.SKUsEmpresa.Where(x => x.IDSKUEmpresa == idSKUEmpresa
                                                                         && x.Cantidad > 0).Any();
                                    if (!exist)
                                        break;
                                }
                                // A location can appear once per matching SKU entry, so Contains
                                // keeps each location in the list only once.
                                if (exist && !ubicaciones.Contains(ubi.Ubicacion))
                                    ubicaciones.Add(ubi.Ubicacion);
                            }
                            (this.Resources["ubicacionSKULookup"] as CollectionViewSource).Source = ubicaciones;
                        }
                        break;
                }
                // Runs after the switch for every mode, including Recibir, which sets nothing of
                // its own.
                EnableRemoveArticulo(linea);

                GridControlHelper.ReloadTableViewEditableColumnsStyle(GrdArticulos);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Confirmation is refused in Controlar mode. Receiving skips the stock check; all other
        /// modes must pass CheckRemitirSinStock before AccionConfirmar.
        /// </summary>
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    if (this.Accion == AccionRemito.Controlar)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.RemitoEdit_ControlCheck, cursor);
                        return;
                    }
                    if (Accion != AccionRemito.Recibir)
                    {
                        if (!CheckRemitirSinStock())
                            return;
                    }
                    AccionConfirmar(cursor);
                }
            }
            catch(Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Confirms and delivers in one step. After a successful confirm, each line is put on the
        /// origin depot's default location, the remito is delivered, and then it is invoiced if its
        /// document type requires it and the immediate-invoice parameter is set.
        /// </summary>
        private void BtnConfirmEntregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    if (!CheckRemitirSinStock())
                        return;
                    if (!AccionConfirmar(cursor))
                        return;

                    // Overwrites any location chosen per line or per group before delivery.
                    foreach (var l in this.ListArticulos)
                        l.Ubicacion = this.Actual.DepositoOrigen.UbicacionDefault;
                    Entregar(cursor, true);
                    if (Actual.TipoDocumento.RequiereFactura && ParamfacturarInmediatamente)
                    {
                        // Fetches the remito again by ID through the facade, so the state check
                        // below uses the returned entity rather than the in-memory Actual.
                        var r = Facade.GetRemitosByFilter(new EntityID<Remito>(Actual.ID), null, null, null, null, null, null,
                           null, null, null, null).FirstOrDefault();
                        if (r is null)
                            throw new EntityNotFoundException(typeof(Remito), Actual.ID);
                        // Invoicing goes ahead only once the remito has reached at least Surtido;
                        // otherwise a BusinessException of type Ignored is thrown and handled by
                        // the catch below.
                        if (r.EstadoRemito < EstadoRemito.Surtido)
                            throw new BusinessException("El remito no fué surtido, por lo que no se procede con la Facturación", ExceptionType.Ignored);
                        App.FacturarRemito(new EntityID<Remito>(Actual.ID), false, false);
                        this.Close(cursor);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void BtnEnviar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    Enviar(cursor);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void BtnResolver_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    // Accion is set before RaiseActualChanged so that the redraw is built for
                    // audit mode.
                    this.Accion = AccionRemito.Auditar;
                    RaiseActualChanged(cursor);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void BtnRecepcionar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the Service application, the user must confirm reception first; declining
                // returns before any cursor or mode change.
                if (App.ApplicationID == ApplicationID.Service && !MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RemitoEdit_ConfirmReceptionFromManager))
                    return;

                using (WaitCursorHelper cursor = WaitCursor())
                {
                    this.Accion = AccionRemito.Recibir;
                    RaiseActualChanged(cursor);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void LinkRecibidoCompleto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Expects a focused ArticuloRemito row; with none, the null dereference is caught
                // and passed to HandleException.
                var focusedRow = GrdArticulos.GetFocusedRow() as ArticuloRemito;
                // Marks the focused line as fully received by copying the sent quantity into the
                // received quantity.
                focusedRow.CantidadRecibida = focusedRow.Linea.CantidadEnviada;
                SetModified(GrdArticulos);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void LnkTodoRecibido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does the same for every line of the remito, then flags the grid as modified.
                foreach (var a in this.ListArticulos)
                    a.CantidadRecibida = a.Linea.CantidadEnviada;
                SetModified(GrdArticulos);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// For each line with a mismatch, sets the difference action to return by mail. Sent 5 and
        /// received 7 gives DevolverSobranteMail, while received 3 gives DevolverFaltanteMail;
        /// lines with equal quantities keep their current action.
        /// </summary>
        private void LinkRechazarFaltaSobranteMasiva_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var a in this.ListArticulos)
                {
                    if (a.CantidadRecibida > a.CantidadEnviar)
                        a.AccionDiferencia = ArticuloRemito.AccionesDiferenciasRemito.DevolverSobranteMail;
                    if (a.CantidadRecibida < a.CantidadEnviar)
                        a.AccionDiferencia = ArticuloRemito.AccionesDiferenciasRemito.DevolverFaltanteMail;
                }
                // Raises the change on ListArticulos and refreshes the grid, because the actions
                // were set directly on the models.
                this.RaisePropertyChanged(x => x.ListArticulos);
                GrdArticulos.RefreshData();

            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void LnkPedido_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    // Opens the linked pedido read-only in a popup, loaded by the pedido ID of the
                    // current remito.
                    var pedidoEdit = new PedidoEdit(this.App) { IsReadOnly = true };
                    pedidoEdit.Select<Pedido>(Actual.Pedido.ID, cursor);
                    pedidoEdit.ShowPopup(ContainerWindow, cursor);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Returns a pair of (cancelled, printer mapping). When report and printer choice is off,
        /// it returns (false, null), so the caller prints with a null mapping; otherwise it returns
        /// the popup's cancel flag and its selected mapping.
        /// </summary>
        private Tuple<bool, MapeoImpresoraLocal> GetMapeoWithReportAndPrinter()
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    if (!this.ElegirReporteImpresora)
                        return new Tuple<bool, MapeoImpresoraLocal>(false, null);

                    var popup = new ReporteImpresoraPopUp(this.App, this.Actual.IDTipoDocumento);
                    popup.ShowPopup(this.ContainerWindow, cursor);
                    return new Tuple<bool, MapeoImpresoraLocal>(popup.IsCancel, popup.Mapeo);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Manual document types are never printed here. Unsaved changes must be confirmed and
        /// saved before printing, and a refused confirmation or a failed save stops the print.
        /// </summary>
        private void BtnImprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var cursor = WaitCursor())
                {
                    if (Actual.TipoDocumento.Manual)
                        return;
                    if (this.IsModified)
                    {
                        if (!MessageHandler.ShowConfirmationMessage(this.ContainerWindow, Labels.Confirm_SaveToPrint, cursor))
                            return;
                        if (!this.Save(false, cursor))
                            return;
                    }

                    var res = GetMapeoWithReportAndPrinter();
                    // Item1 is the popup's cancel flag; a cancelled choice aborts printing.
                    if (res == null || res.Item1)
                        return;

                    // POSid.Value throws when the session has no POS id.
                    var posId = App.SessionManager.POSid.Value;
                    Facade.PrintRemito(Actual.ID, posId, res?.Item2, false);
                    // Actual is refreshed after printing so that FechaImpresion reflects the
                    // print. If it is set, the form redraws and notifies; if not, the form closes
                    // and the remito reopens in Editar mode.
                    Facade.Refresh<Remito>(this.Actual, this._QueryHelper);
                    if (Actual.FechaImpresion.HasValue)
                    {
                        this.RaiseActualChanged(cursor);
                        this.OnNotify(cursor);
                    }
                    else
                    {
                        this.Close(cursor);
                        var newWindow = App.OpenRemito(Actual, AccionRemito.Editar, ContainerWindow, true, cursor);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void BtnRemitir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    // Switches to Remitir and redraws before calling Remitir, so the remit step
                    // runs against the remit-mode form.
                    this.Accion = AccionRemito.Remitir;
                    this.RaiseActualChanged(cursor);
                    Remitir();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Delivers without confirming first, after the stock check, and may invoice immediately
        /// under the same conditions as the confirm-and-deliver path.
        /// </summary>
        private void BtnEntregar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    if (!CheckRemitirSinStock())
                        return;
                    Entregar(cursor, false);
                    if (Actual.TipoDocumento.RequiereFactura && ParamfacturarInmediatamente)
                    {
                        App.FacturarRemito(new EntityID<Remito>(Actual.ID), false, true);
                        this.Close(cursor);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper cursor = WaitCursor())
                {
                    // Saving is blocked in Controlar mode with the same message that
                    // BtnConfirm_Click shows.
                    if (Accion == AccionRemito.Controlar)
                    {
                        MessageHandler.ShowErrorMessage(this.ContainerWindow, Labels.RemitoEdit_ControlCheck, cursor);
                        return;
                    }
                    // A failed save returns before the redraw and notification.
                    if (!Save(false, cursor))
                        return;
                    this.RaiseActualChanged(cursor);
                    this.OnNotify(cursor);
                }
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Applies the chosen location to every line of the product bound to the group combo's
        /// DataContext; a null selection changes nothing.
        /// </summary>
        private void CmbUbicacion_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var cmb = sender as LookUpEditExtended;
                DepositoUbicacion selectedUbi = cmb.SelectedItem as DepositoUbicacion;
                if (selectedUbi == null)
                    return;

                Producto p = cmb.DataContext as Producto;
                var modelList = this.ListArticulos.Where(x => x.Linea.SKUEmpresa.SKU.Producto.Equals(p)).ToList();
                modelList.ForEach(x => x.Ubicacion = selectedUbi);
                // Raises a change on Ubicacion because the lines were updated in code rather than
                // through the grid.
                this.RaisePropertyChanged(x => x.Ubicacion);
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Offers every location in the popup, labeled with the focused line's stock there or with
        /// the no-stock label. SingleOrDefault treats a location that does not list the SKU the
        /// same as one holding zero.
        /// </summary>
        private void BtnOtraUbicacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<ListBoxEditItem> items = new List<ListBoxEditItem>(this._AllUbicaciones.Select(x => new ListBoxEditItem() { Tag = x }));
                foreach (var item in items)
                {
                    var u = item.Tag as DepositoUbicacion;
                    var envase = u.SKUsEmpresa.SingleOrDefault(x => x.IDSKUEmpresa == this.GrdArticulos.GetFocusedItem<ArticuloRemito>().Linea.SKUEmpresa.ID);
                    if (envase != null && envase.Cantidad > 0)
                        item.Content = u.ToString() + " (" + envase.Cantidad.ToString() + ")";
                    else
                        item.Content = u.ToString() + " (" + Labels.SKUEmpresaUbicacion_SinStock + ")";
                }
                this.ListOtrasUbicaciones.ItemsSource = items;
                this.OtraUbicacionPopup.IsOpen = true;
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }

        /// <summary>
        /// Accepting a location records it in the line's UbicacionesSinStockAdded, so the per-line
        /// lookup keeps showing it, then assigns it to the line, moves grid focus away and back,
        /// and closes the popup.
        /// </summary>
        private void BtnAcceptOtraUbicacion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var linea = this.GrdArticulos.GetFocusedItem<ArticuloRemito>();
                var item = this.ListOtrasUbicaciones.SelectedItem as ListBoxEditItem;
                if (item != null)
                {
                    var u = item.Tag as DepositoUbicacion;
                    if (u != null)
                    {
                        linea.UbicacionesSinStockAdded.Add(u.ID);
                        linea.Ubicacion = u;
                        this.GrdArticulos.ChangeFocusedRowAndSetBack();
                        this.OtraUbicacionPopup.IsOpen = false;
                        return;
                    }
                }
                // With no selection, or with an item that has no DepositoUbicacion tag, the line's
                // location is cleared and the popup closes.
                linea.Ubicacion = null;
                this.OtraUbicacionPopup.IsOpen = false;
            }
            catch (Exception ex)
            {
                ex.HandleException(this);
            }
        }


        #endregion
    }
}
