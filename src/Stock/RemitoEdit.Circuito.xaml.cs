/*
 * Handles the stock-transfer document (Remito) workflow inside its edit form: it fills the
 * destination-address list, recomputes which buttons, fields and grid columns are enabled or
 * visible, and runs the confirm, receive, resolve-differences, send and insufficient-stock
 * actions. All of these read and change the shared Actual entity, the current Accion, the
 * _remitiendo flag and the bound Estado object. The action methods follow one order. They validate
 * and show a message through the wait cursor, call Save where the action needs it, then call the
 * matching Facade method. Afterwards they raise notifications, clear IsModified and, for receive,
 * resolve and send, close the form. UpdateEstado raises PropertyChanged for "Estado" only once, at
 * its end, so bindings see one consistent set of flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Common.BL;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Entities;
using Convert = System.Convert;

namespace MileLio.Commons.UI.Stock
{ 
	public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged
	{
        
         #region UpdateDireccion
         /// <summary>
         /// Rebuilds DireccionLookup from scratch for the current TipoRemito, then selects its
         /// first entry as DireccionDestino; both the list and the selection are replaced on every
         /// call.
         /// </summary>
         private void UpdateDireccion()
        {
            if (Actual == null)
                return;
            // The selection is cleared before the list so DireccionDestino never points at an
            // address that has just been removed from the lookup.
            Actual.DireccionDestino = null;
            DireccionLookup.Clear();
            switch (TipoRemito)
            {
                // For client remitos the addresses come from the client, and the branch is chosen
                // by the client's runtime type.
                case TipoRemito.A_CLIENTE:
                    if (Actual.Cliente != null)
                    {
                        if (Actual.Cliente is ClienteMayorista)
                        {
                            // Loads DatosEmpresa, its Direcciones and each entry's Direccion only
                            // when they are still null; the [0] index only names the property path
                            // to load.
                            Facade.LoadPropertiesIfNull < ClienteMayorista >(Actual.Cliente as ClienteMayorista, _QueryHelper,
                                x => x.DatosEmpresa, x => x.DatosEmpresa.Direcciones, x => x.DatosEmpresa.Direcciones[0].Direccion);
                            // A mayorista without DatosEmpresa throws. The lookup is already
                            // cleared at that point, so the caller receives the exception with an
                            // empty list.
                            if ((Actual.Cliente as ClienteMayorista).DatosEmpresa == null)
                                throw new ErrorDeProgramacionException("El cliente mayorista no tiene datos empresa");
                            (Actual.Cliente as ClienteMayorista).DatosEmpresa.Direcciones.ToList().ForEach(x => DireccionLookup.Add(x.Direccion));
                        }
                        else if (Actual.Cliente is ClienteFinalRetail)
                        {
                            // Retail addresses are Direccion objects themselves and are added
                            // directly, whereas mayorista entries wrap a Direccion.
                            Facade.LoadPropertiesIfNull<ClienteRetail>(Actual.Cliente as ClienteRetail, _QueryHelper, x => x.Direcciones);
                            if ((Actual.Cliente as ClienteRetail).Direcciones.Any())
                                (Actual.Cliente as ClienteRetail).Direcciones.ToList().ForEach(x => DireccionLookup.Add(x));                        
                        }
                        else
                        {
                            // Any client type that is neither mayorista nor retail goes through
                            // this branch.
                            Facade.LoadPropertiesIfNull<MileLio.Entities.Empleado>(Actual.Cliente as Empleado, _QueryHelper, x => x.Direcciones);
                            if ((Actual.Cliente as Empleado).Direcciones.Any())
                                (Actual.Cliente as ClienteRetail).Direcciones.ToList().ForEach(x => DireccionLookup.Add(x));
                        }

                    }
                    break;
                case TipoRemito.INTERNO:
                // Internal and consignment remitos share this code: first the destination
                // deposit's own address, then its branch address.
                case TipoRemito.CONSIGNACION:
                    if (Actual.DepositoDestino != null && Actual.DepositoDestino.Direccion != null)
                        DireccionLookup.Add(Actual.DepositoDestino.Direccion);

                    // The Contains check keeps the branch address from being listed twice when it
                    // equals the deposit address.
                    if (Actual.DepositoDestino != null && Actual.DepositoDestino.Sucursal != null && Actual.DepositoDestino.Sucursal.Direccion != null && !DireccionLookup.Contains(Actual.DepositoDestino.Sucursal.Direccion))
                        DireccionLookup.Add(Actual.DepositoDestino.Sucursal.Direccion);                    
                    break;
            }
            // Addresses the user added by hand are appended for every remito type, after the
            // type-specific ones. For example, an internal remito with deposit address D, branch
            // address S and one added address A gives [D, S, A] and selects D.
            _addedDir.ForEach(x => DireccionLookup.Add(x));
            // If no address was found at all, the destination becomes null.
            Actual.DireccionDestino = DireccionLookup.FirstOrDefault();
            // Validation is forced because the destination was changed in code rather than through
            // the combo.
            UIHelper.ForceValidation(CmbDireccion);     
        }

         #endregion Update Dir

        /// <summary>
        /// Derives every permission flag, visibility value and grid column setting from
        /// EstadoRemito, Accion, the application ID and the session branch.
        /// </summary>
        private void UpdateEstado()
        {
            // Does nothing until firstUpdateEstadoRun has been set.
            if (!firstUpdateEstadoRun)
                return;
            if (Actual == null)
                return;

            var estado = Actual.EstadoRemito;
            bool esRecepcion = Accion == AccionRemito.Recibir;
            // preparado is true for every state except BORRADOR and CONFIRMADO, and recibido also
            // excludes PREPARADO. For example, ENVIADO makes both true, and PREPARADO makes only
            // preparado true.
            bool preparado = estado != EstadoRemito.BORRADOR && estado != EstadoRemito.CONFIRMADO;
            bool recibido = preparado && estado != EstadoRemito.PREPARADO;
            bool modif = Accion == AccionRemito.Editar;
            var currentSucursal = App.SessionManager.Sucursal;
            // When receiving, ownership is judged by the destination deposit's branch; otherwise
            // by the origin's. A missing deposit counts as belonging to the current branch.
            bool remitoPerteneceAlLocalActual = esRecepcion
                ? Actual.DepositoDestino == null || Actual.DepositoDestino.Sucursal.Equals(currentSucursal)
                : Actual.DepositoOrigen == null || Actual.DepositoOrigen.Sucursal.Equals(currentSucursal);

            // A remito from another branch becomes read-only unless it is ENVIADO, or no branch is
            // selected in the session.
            if (!remitoPerteneceAlLocalActual && estado != EstadoRemito.ENVIADO && currentSucursal != null)
                IsReadOnly = true;

            Estado.CanModify = IsEditable && !esRecepcion && !preparado;
            Estado.CanModifyAdicionales = IsEditable;
            // && binds tighter than ||, so items are editable only when receiving an ENVIADO
            // remito, or when editing a BORRADOR that did not come from OMS.
            Estado.CanModifyArticulos = IsEditable &&  (esRecepcion && estado == EstadoRemito.ENVIADO || (estado == EstadoRemito.BORRADOR && !RemitoDeOMS));
            // Evaluates as (IsEditable && (receiving or BORRADOR)) || (not read-only && Accion is
            // Controlar).
            Estado.CanModifyCantAdd = IsEditable && (esRecepcion || estado == EstadoRemito.BORRADOR) || !_IsReadOnly && Accion == AccionRemito.Controlar;
            Estado.CanAddUnidadesPendietes = IsEditable && (estado == EstadoRemito.BORRADOR);
            // Sending needs a PREPARADO remito. It must also belong to this branch, unless the app
            // is MOVIL_STOCKS and the user has the permission to receive remitos from the manager.
            Estado.CanEnviar = IsEditable && estado == EstadoRemito.PREPARADO && (remitoPerteneceAlLocalActual || App.ApplicationID == ApplicationID.MOVIL_STOCKS && tienePermisoRecepcionRemitosDesdeManager);
            Estado.Remitiendo = _remitiendo;

            // Printing is offered only once: it needs a non-draft state, no previous print date
            // and a document type that is not manual.
            Estado.CanPrint = estado != EstadoRemito.BORRADOR && !Actual.FechaImpresion.HasValue && Actual.TipoDocumento != null && !Actual.TipoDocumento.Manual;
            Estado.IsNew = Actual.IsNewEntity();
            Estado.CanModifySerieNumero = IsEditable && (estado == EstadoRemito.BORRADOR || estado == EstadoRemito.CONFIRMADO || estado == EstadoRemito.PREPARADO);
            // Controlling also requires the remito to belong to this branch, or no session branch.
            // It then applies when receiving an ENVIADO remito, when editing a BORRADOR, or when
            // differences can be resolved.
            bool canControlar = IsEditable && (remitoPerteneceAlLocalActual || currentSucursal == null) &&
                 (esRecepcion && estado == EstadoRemito.ENVIADO || modif && estado == EstadoRemito.BORRADOR || CanResolverDiferencias);
            Estado.ConfirmVisibility = Visible(_UsaCircuitoRemitos && canControlar || Accion == AccionRemito.Recibir);
            Estado.ResolverVisibility = Visible(IsEditable && modif && currentSucursal == null && Actual.EstadoRemito == EstadoRemito.DIFERENCIAS && tienePermisoAuditoriaRemitos);            
            Estado.DeleteVisibility = Visible(IsEditable && modif && estado == EstadoRemito.BORRADOR && !Actual.IsNewEntity());
            Estado.RemitirVisibility = Visible((_UsaCircuitoRemitos || estado == EstadoRemito.CONFIRMADO) && IsEditable && remitoPerteneceAlLocalActual && modif && estado == EstadoRemito.CONFIRMADO && !_remitiendo && App.ApplicationID == ApplicationID.MOVIL_MASTER);            
            bool controlMovil = IsEditable && _remitiendo && App.ApplicationID == ApplicationID.MOVIL_MASTER;            
            Estado.EntregarVisibility = Visible((_UsaCircuitoRemitos || estado == EstadoRemito.CONFIRMADO) && controlMovil);
            // On MOVIL_MASTER without the remito circuit, the combined confirm-and-deliver button
            // takes the place of the plain confirm.
            Estado.ConfirmEntregarVisibility = Visible(App.ApplicationID == ApplicationID.MOVIL_MASTER && !_UsaCircuitoRemitos && canControlar && !(Accion == AccionRemito.Recibir));

            // This is a fallback so control is never left without a button. For example, outside
            // MOVIL_MASTER, without the circuit and not receiving, both values above are
            // Collapsed, so canControlar alone makes Confirm visible.
            if (Estado.ConfirmEntregarVisibility == Visibility.Collapsed && Estado.ConfirmVisibility == Visibility.Collapsed)
            {
                if (canControlar)
                    Estado.ConfirmVisibility = Visibility.Visible;                
            }
            Estado.EnviarVisibility = Visible(IsEditable && Estado.CanEnviar);
            Estado.RecepcionVisibility = Visible(IsEditable && esRecepcion && estado == EstadoRemito.ENVIADO);
            // The receive button is shown for ENVIADO remitos whose destination is this branch on
            // MOVIL_MASTER, or on MOVIL_STOCKS with the manager-reception permission.
            Estado.RecepcionarVisibility = Visible(IsEditable && modif && estado == EstadoRemito.ENVIADO && Actual.DepositoDestino != null && (Actual.DepositoDestino.Sucursal.Equals(currentSucursal) && App.ApplicationID == ApplicationID.MOVIL_MASTER || App.ApplicationID == ApplicationID.MOVIL_STOCKS && tienePermisoRecepcionRemitosDesdeManager));            
            Estado.PrintVisibility = Visible(App.ApplicationID == ApplicationID.MOVIL_MASTER);
            Estado.FechaImpresionVisibility = Visible(Actual.FechaImpresion.HasValue && Actual.TipoDocumento != null && !Actual.TipoDocumento.Manual);
            Estado.FechaDocumentoVisibility = Visible(Actual.FechaImpresion.HasValue);
            Estado.CanControlar = (estado == EstadoRemito.BORRADOR || estado == EstadoRemito.CONFIRMADO || estado == EstadoRemito.ENVIADO) && (SucursalDestino == null || !Equals(SucursalDestino, ISessionManager.Sucursal));            
            // The not-found and split bar items share one visibility value and appear only while
            // the remito is being remitted.
            bNoEncontradas.IsVisible = bSplit.IsVisible = IsEditable && _remitiendo;

            // The col variable is reused, first for the quantity-to-send column and later for the
            // received column.
            var col = ColCantEnviar;
            col.Visible = !esRecepcion;
            col.AllowEditing = Estado.CanModifyArticulos && !esRecepcion ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            // Once the remito has been received, the header switches from the send label to the
            // entity field name.
            col.Header = recibido ? EntitiesFields.Property_CantidadEnviar : Labels.RemitoEdit_CantidadEnviar;
            ColCantNoEncontrada.Visible = (_remitiendo || preparado) && !esRecepcion;
            ColCantEnviada.Visible = _remitiendo || preparado;
            col = ColCantRecibida;
            col.Visible = recibido;
            col.AllowEditing = Estado.CanModifyArticulos ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            ColStockActual.Visible = Actual.EstadoRemito == EstadoRemito.BORRADOR || Actual.EstadoRemito == EstadoRemito.CONFIRMADO;
            ColDif.Visible = recibido;
            ColRecibidoCompleto.Visible = Accion == AccionRemito.Recibir;
            ColUbicacion.Visible = _remitiendo;
            Estado.UbicacionVisibility = _remitiendo ? Visibility.Visible : Visibility.Collapsed;
            ColAccionDif.Visible = CanResolverDiferencias;
            // The total-items validation rules apply only while the remito is a draft.
            UIHelper.SetValidationRulesActive(TxtCantArticulos, estado == EstadoRemito.BORRADOR);
            
            ItemTotalArticulos.Visibility = Visible(estado == EstadoRemito.BORRADOR && SolicitarConfirmacionUnidades);
            var tipo = Actual.TipoDocumento;
            RequiereFactura = tipo != null && tipo.RequiereFactura;
            // The label is replaced only here and is never set back inside this method.
            if (RequiereFactura && ParamfacturarInmediatamente)
            {
                BtnConfirmEntregar.Content = Labels.RemitoEdit_EnviarYFacturar;
            }
            EnableRemoveArticulo(GrdArticulos.GetFocusedItem<ArticuloRemito>());

            switch (Accion)
            {
                case AccionRemito.Auditar:
                    BtnConfirm.Content = Labels.RemitoEdit_ConfirmarResolucion;
                    break;
                default:
                    BtnConfirm.Content = Labels.RemitoEdit_Confirmar;
                    break;
            }

  
            // Depends on the EstadoRemito enum order: past CONFIRMADO, the order columns are
            // hidden when no line supplies a pedido SKU.
            if (Actual.EstadoRemito>EstadoRemito.CONFIRMADO && !ExisteSKUQueParteDePedido())
            {
                colPedidoNro.Visible =false;
                colPedidoSKU.Visible = false;
            }
            bool visibleVenta = true;
            ColImpuesto.Visible = false;
            ColPrecioIvaInc.Visible = ColTotal.Visible = ColPrecioUn.Visible = 
                visibleVenta;

            // Raised once, after all Estado fields are set, so bindings read a consistent
            // snapshot. Editable column styles are then reloaded to match the new AllowEditing
            // values.
            RaisePropertyChanged("Estado");
            GridControlHelper.ReloadTableViewEditableColumnsStyle(GrdArticulos);

        }

 

        /// <summary>
        /// True when any line has PedidoSKUAbastece set, and also true when there is no Actual.
        /// </summary>
        private bool ExisteSKUQueParteDePedido()
        {
            if (Actual == null) return true;
            return Actual.Lineas.Where(x => x.PedidoSKUAbastece != null).Any();
            
        }


        /// <summary>
        /// Runs the confirm step that matches Accion and returns false to stop the caller. Any
        /// other action does nothing and returns true.
        /// </summary>
        private bool AccionConfirmar(WaitCursorHelper wait)
        {
             switch (Accion)
            {
                case AccionRemito.Editar:
                    if (!Actual.FechaEstimadaArribo.HasValue)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.RemitoEdit_EmptyFecha, EntitiesFields.Property_FechaArribo), wait);
                        return false;
                    }
                    if (!ConfirmarRemito(wait))
                        return false;
                    break;
                case AccionRemito.Recibir:
                    if (!RecepcionarRemito(wait))
                        return false;
                    break;
                case AccionRemito.Auditar:
                    // Auditing is blocked while any line with a nonzero Diferencia still has no
                    // AccionDiferencia chosen.
                    var debeAuditoria = ListArticulos.Where(x => !x.AccionDiferencia.HasValue && x.Linea.Diferencia != 0).Any();

                    if (debeAuditoria)
                    {
                        MessageHandler.ShowErrorMessage(ContainerWindow, Labels.RemitoEdit_ResolucionDiferencia_DifSinResolver, wait);
                        return false;
                    }
                    // If the user declines this confirmation, nothing is resolved but the method
                    // still returns true.
                    if (MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RemitoEdit_ResolverConfirm, wait))
                        if (!ResolverDiferencias(wait))
                            return false;
                    break;
            }
            return true;
        }

        private bool ConfirmarRemito(WaitCursorHelper wait)
        {
            // The line sum is rounded to the quantity precision before it is compared with the
            // typed total. For example, 1.333 + 2.667 at precision 2 gives 4, which matches a
            // typed 4.
            double totalArticulosEnviar = Math.Round(ListArticulos.SumIfAny(x => x.CantidadEnviar), _PrecisionCantidadArticulo);
            if (Actual.EstadoRemito == EstadoRemito.BORRADOR && TotalArticulosEnviar != totalArticulosEnviar && SolicitarConfirmacionUnidades)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.RemitoEdit_TotalArticulosEnviarNoCoincideConSumaLineas, wait);
                return false;
            }
            // The remito is saved first so the facade confirms the persisted entity, and a failed
            // save aborts the confirmation.
            if (!Save(false, wait))
                return false;

            Facade.ConfirmarRemito(Actual, RemitoDeOMS);
            // Listeners are refreshed after the facade has changed the remito's state, and only
            // then is the form marked unmodified.
            RaiseActualChanged(wait);
            OnNotify(wait);
            IsModified = false;
            return true;
        }

        /// <summary>
        /// Checks run in order: location, the branch rule against differences, confirmation of
        /// differences, an all-zero reception, and deposits with a stock interface. Only then does
        /// the facade receive the remito.
        /// </summary>
        private bool RecepcionarRemito(WaitCursorHelper wait)
        {
            if (Ubicacion == null)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.RemitoEdit_DebeIngresarUbicacionRecepcion, Labels.RemitoEdit_Ubicacion), wait);
                return false;
            }

            // With this branch parameter set, any difference blocks the reception outright instead
            // of asking the user.
            if (ParamNoAdmitirDiferenciasRecepcion && Actual.Lineas.Any(x => x.Diferencia != 0))
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, "La sucursal está configurada para no permitir diferencias en Remitos." + Environment.NewLine +
                        "En caso de tener diferencias, debe recepcionar el remito completo y luego comunicarse con la otra parte para realizar los ajustes correspondientes.", wait);
                return false;
            }

            if (Actual.Lineas.Any(x => x.Diferencia != 0) && !MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RemitoEdito_RecepcionarConDiferencias, wait))
            {
                return false;
            }
            // With no lines at all, All is true, so an empty remito is rejected here as well.
            if (Actual.Lineas.All(x => x.CantidadRecibida == 0))
            {
                MessageHandler.ShowInformationMessage(ContainerWindow, Messages.Remito_Edit_NoRecepcionTodoCero, wait);
                return false;
            }
            if (Actual.DepositoDestino != null && Actual.DepositoDestino.DepositoConInterfazStock)
            {
                if (!MessageHandler.ShowConfirmationMessage(ContainerWindow, "ATENCIÓN: Depósito configurado con Interfaz de Stock, la recepción no moverá Stock. Desea Continuar?", wait))
                    return false;
            }
            // The receiving user may be requested here, and its entity ID is passed to the facade
            // along with the location's ID.
            var userRecepcion = SolicitarUsuarioSiCorresponde();
            var wasOMS = RemitoDeOMS;
            Facade.RecepcionarRemito(Actual, Ubicacion.GetEntityID(), userRecepcion.GetEntityID());
            // For OMS remitos, the web order state and the main window's OMS notifications are
            // also refreshed after the reception.
            if (RemitoDeOMS)
            {
                Facade.UpdateEstadoOrdenWebEnCambioRemito(Actual.GetEntityID());
                PrincipalBase prin = Application.Current.MainWindow as PrincipalBase;
                prin.OMSNotificationRefresh();
            }

            OnNotify(wait);
            IsModified = false;
            
            // The form closes only after listeners have been notified and the modified flag has
            // been cleared.
            Close(wait);
            GC.Collect();
            return true;
        }


        private bool ResolverDiferencias(WaitCursorHelper wait)
        {
            if (!Save(false, wait))
                return false;
            // The current grid lines, with their chosen AccionDiferencia values, are sent along
            // with the saved remito.
            Facade.ResolverDiferenciasRemito(Actual, ListArticulos.ToList());
            OnNotify(wait);
            IsModified = false;
            Close(wait);
            return true;
        }

        private void Enviar(WaitCursorHelper wait)
        {
            // An arrival date and a prior print are required only for non-OMS remitos.
            if (!Actual.FechaEstimadaArribo.HasValue && !RemitoDeOMS)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, string.Format(Labels.RemitoEdit_EmptyFecha, EntitiesFields.Property_FechaArribo), wait);
                return;
            }
            if (!Actual.FechaImpresion.HasValue && !RemitoDeOMS)
            {
                MessageHandler.ShowErrorMessage(ContainerWindow, Labels.Remito_Edit_EnviarNoImpreso, wait);
                return;
            }
            if (!Save(false, wait))
                return;

            bool wasOMS = RemitoDeOMS;
            // Sends a list that holds only this remito's ID, passes null as the second argument,
            // and passes the OMS flag.
            Facade.EnviarRemitos(new List<EntityID<Remito>> { Actual.GetEntityID() }, null, wasOMS);
            
            if (RemitoDeOMS)
            {
                Facade.UpdateEstadoOrdenWebEnCambioRemito(Actual.GetEntityID());
            }
            
            IsModified = false;
            OnNotify(wait);
            Close(wait);
            // When the checkbox is ticked and the remito is not from OMS, a new remito with the
            // same TipoDocumento is opened after this form closes. Its Notify events are forwarded
            // to this form's OnNotify so existing listeners also hear about it.
            if (ChkNuevoDespuesEnviar.IsChecked.GetValueOrDefault() && !RemitoDeOMS )
            {
                RemitoEdit edit = App.NewRemito(ContainerWindow, Actual.ReferenceID<MileLio.Entities.Remito,MileLio.Entities.TipoDocumento>(x => x.TipoDocumento), wait);
                edit.Notify += (object o, bool isCreation, bool isRemoval, WaitCursorHelper waitC) => OnNotify(o, isCreation, isRemoval, waitC);
            }
            GC.Collect();
        }

        /// <summary>
        /// Returns true when remitting may go ahead. A line is short when its stock minus the
        /// quantity to send is negative; for example, stock 3 and quantity 5 gives -2.
        /// </summary>
        private bool CheckRemitirSinStock()
        {
            bool sinStock;
            bool res;
            ISTEntity entidadOrigenStock;
            using (var w = WaitCursor())
            {
                // Permissions are checked against the session branch, or against the company when
                // no branch is selected.
                entidadOrigenStock = App.SessionManager.Sucursal;
                if (entidadOrigenStock == null)
                    entidadOrigenStock = App.SessionManager.Empresa;

                sinStock = ListArticulos.Where(x => x.StockActual - x.CantidadEnviar < 0).Any();
                if (!sinStock)
                {
                    return true;
                }
                else
                {
                    // With at least one short line, the user is first asked whether to continue.
                    res = MessageHandler.ShowConfirmationMessage(ContainerWindow, Labels.RemitoEdit_CheckStockSuficiente, w);

                    // When negative-stock remitting is not allowed, the user answered yes and
                    // lacks the permission, a prior authorization lets the remit through.
                    // Otherwise AutorizarRemitirSinStock decides. In every other case the user's
                    // answer is returned.
                    if (!paramRemitiConStockNegativo & res && !Facade.UsuarioTienePermiso(FuncionesSeguridadCodes.REMITIR_CON_STOCK_INSUFICIENTE, entidadOrigenStock, App.SessionManager.PermisosUsuario))
                    {
                        if (AutorizadoContinuarSinStock)
                        {
                            return true;
                        }
                        else
                        {
                            return AutorizarRemitirSinStock();
                        }
                    }

                    return res;
                }         
            }
           
        }
    
    }
}
