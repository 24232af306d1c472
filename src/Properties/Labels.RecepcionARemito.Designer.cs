namespace MileLio.Commons.UI.Properties
{

    public partial class Labels
    {
        public static string RecepcionOrdenEntregaParcial_SaveWithDifference
        {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_SaveWithDifference", resourceCulture);
            }
        }

        public static string RecepcionOrdenEntregaParcial_TipNroDocProveedor
        {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_TipNroDocProveedor", resourceCulture);
            }
        }

        public static string RecepcionOrdenEntregaParcial_Title
        {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_Title", resourceCulture);
            }
        }

        public static string Recibo_Autorizacion_BorrareEciboCajaCerrada_Reason
        {
            get {
                return ResourceManager.GetString("Recibo_Autorizacion_BorrareEciboCajaCerrada_Reason", resourceCulture);
            }
        }

        public static string Recibo_Autorizacion_BorrareEciboCajaCerradaDenegada
        {
            get {
                return ResourceManager.GetString("Recibo_Autorizacion_BorrareEciboCajaCerradaDenegada", resourceCulture);
            }
        }

        public static string RecibosDeCompra_Title
        {
            get {
                return ResourceManager.GetString("RecibosDeCompra_Title", resourceCulture);
            }
        }

        public static string RecibosDeVenta_Title
        {
            get {
                return ResourceManager.GetString("RecibosDeVenta_Title", resourceCulture);
            }
        }

        public static string ReciboSelection_AsignarImportePendiente
        {
            get {
                return ResourceManager.GetString("ReciboSelection_AsignarImportePendiente", resourceCulture);
            }
        }

        public static string ReciboSelection_ConexionLocal
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ConexionLocal", resourceCulture);
            }
        }

        public static string ReciboSelection_ConexionTodaLaEmpresa
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ConexionTodaLaEmpresa", resourceCulture);
            }
        }

        public static string ReciboSelection_DesasignarFacturas
        {
            get {
                return ResourceManager.GetString("ReciboSelection_DesasignarFacturas", resourceCulture);
            }
        }

        public static string ReciboSelection_DetallesTitle
        {
            get {
                return ResourceManager.GetString("ReciboSelection_DetallesTitle", resourceCulture);
            }
        }

        public static string ReciboSelection_EliminarRecibo
        {
            get {
                return ResourceManager.GetString("ReciboSelection_EliminarRecibo", resourceCulture);
            }
        }

        public static string ReciboSelection_EnvarReciboPorMail
        {
            get {
                return ResourceManager.GetString("ReciboSelection_EnvarReciboPorMail", resourceCulture);
            }
        }

        public static string ReciboSelection_FechaCheque
        {
            get {
                return ResourceManager.GetString("ReciboSelection_FechaCheque", resourceCulture);
            }
        }

        public static string ReciboSelection_ImpresionReciboManual
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ImpresionReciboManual", resourceCulture);
            }
        }

        public static string ReciboSelection_ModificarObservaciones
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ModificarObservaciones", resourceCulture);
            }
        }

        public static string ReciboSelection_ModNroDoc_ManualOTerceros
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ModNroDoc_ManualOTerceros", resourceCulture);
            }
        }

        public static string ReciboSelection_ModNroDocumento
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ModNroDocumento", resourceCulture);
            }
        }

        public static string ReciboSelection_NroCheque
        {
            get {
                return ResourceManager.GetString("ReciboSelection_NroCheque", resourceCulture);
            }
        }

        public static string ReciboSelection_NumeroToolTip
        {
            get {
                return ResourceManager.GetString("ReciboSelection_NumeroToolTip", resourceCulture);
            }
        }

        public static string ReciboSelection_ReferenciaAperturaCaja
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ReferenciaAperturaCaja", resourceCulture);
            }
        }

        public static string ReciboSelection_ReferenciaFactura
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ReferenciaFactura", resourceCulture);
            }
        }

        public static string ReciboSelection_ReimprimirRecibo
        {
            get {
                return ResourceManager.GetString("ReciboSelection_ReimprimirRecibo", resourceCulture);
            }
        }

        public static string ReciboSelection_SerieToolTip
        {
            get {
                return ResourceManager.GetString("ReciboSelection_SerieToolTip", resourceCulture);
            }
        }

        public static string ReciboSelection_TipoMedioPago
        {
            get {
                return ResourceManager.GetString("ReciboSelection_TipoMedioPago", resourceCulture);
            }
        }

        public static string ReciboSelection_Title
        {
            get {
                return ResourceManager.GetString("ReciboSelection_Title", resourceCulture);
            }
        }

        public static string ReciboSelection_TrabajarLocalmente
        {
            get {
                return ResourceManager.GetString("ReciboSelection_TrabajarLocalmente", resourceCulture);
            }
        }

        public static string ReciboSelection_VerEstadoDeCuenta
        {
            get {
                return ResourceManager.GetString("ReciboSelection_VerEstadoDeCuenta", resourceCulture);
            }
        }

        public static string RecpecionOrdenEntregaParcial_UbicacionVacia
        {
            get {
                return ResourceManager.GetString("RecpecionOrdenEntregaParcial_UbicacionVacia", resourceCulture);
            }
        }

        public static string RegistrHuella_GuardarUsuario
        {
            get {
                return ResourceManager.GetString("RegistrHuella_GuardarUsuario", resourceCulture);
            }
        }

        public static string Registro_PagoAsignarPendienteACuenta_ToolTip
        {
            get {
                return ResourceManager.GetString("Registro_PagoAsignarPendienteACuenta_ToolTip", resourceCulture);
            }
        }

        public static string RegistroPago_AutoAsiganarPagos
        {
            get {
                return ResourceManager.GetString("RegistroPago_AutoAsiganarPagos", resourceCulture);
            }
        }

        public static string RegistroPago_AutoAsignar
        {
            get {
                return ResourceManager.GetString("RegistroPago_AutoAsignar", resourceCulture);
            }
        }

        public static string RegistroPago_CajaCerrada
        {
            get {
                return ResourceManager.GetString("RegistroPago_CajaCerrada", resourceCulture);
            }
        }

        public static string RegistroPago_ClienteAlDia
        {
            get {
                return ResourceManager.GetString("RegistroPago_ClienteAlDia", resourceCulture);
            }
        }

        public static string RegistroPago_ErrorSumasImporte
        {
            get {
                return ResourceManager.GetString("RegistroPago_ErrorSumasImporte", resourceCulture);
            }
        }

        public static string RegistroPago_FinalizarEdicion
        {
            get {
                return ResourceManager.GetString("RegistroPago_FinalizarEdicion", resourceCulture);
            }
        }

        public static string RegistroPago_GenerarChequeButtonContent
        {
            get {
                return ResourceManager.GetString("RegistroPago_GenerarChequeButtonContent", resourceCulture);
            }
        }

        public static string RegistroPago_GenerarFacturaMora
        {
            get {
                return ResourceManager.GetString("RegistroPago_GenerarFacturaMora", resourceCulture);
            }
        }

        public static string RegistroPago_ImporteACuenta
        {
            get {
                return ResourceManager.GetString("RegistroPago_ImporteACuenta", resourceCulture);
            }
        }

        public static string RegistroPago_ImporteAPagar
        {
            get {
                return ResourceManager.GetString("RegistroPago_ImporteAPagar", resourceCulture);
            }
        }

        public static string RegistroPago_ImportePositivo
        {
            get {
                return ResourceManager.GetString("RegistroPago_ImportePositivo", resourceCulture);
            }
        }

        public static string RegistroPago_ImporteRecibo
        {
            get {
                return ResourceManager.GetString("RegistroPago_ImporteRecibo", resourceCulture);
            }
        }

        public static string RegistroPago_LimpiarPagos
        {
            get {
                return ResourceManager.GetString("RegistroPago_LimpiarPagos", resourceCulture);
            }
        }

        public static string RegistroPago_MonedaDistintaRecibo
        {
            get {
                return ResourceManager.GetString("RegistroPago_MonedaDistintaRecibo", resourceCulture);
            }
        }

        public static string RegistroPago_Mora
        {
            get {
                return ResourceManager.GetString("RegistroPago_Mora", resourceCulture);
            }
        }

        public static string RegistroPago_Moroso
        {
            get {
                return ResourceManager.GetString("RegistroPago_Moroso", resourceCulture);
            }
        }

        public static string RegistroPago_PagarCompleto
        {
            get {
                return ResourceManager.GetString("RegistroPago_PagarCompleto", resourceCulture);
            }
        }

        public static string RegistroPago_SetTotalPendiente
        {
            get {
                return ResourceManager.GetString("RegistroPago_SetTotalPendiente", resourceCulture);
            }
        }

        public static string RegistroPago_TipoRegistro
        {
            get {
                return ResourceManager.GetString("RegistroPago_TipoRegistro", resourceCulture);
            }
        }

        public static string RegistroPago_TotalMasMora
        {
            get {
                return ResourceManager.GetString("RegistroPago_TotalMasMora", resourceCulture);
            }
        }

        public static string RegistroPago_VerEstadoDeCuenta
        {
            get {
                return ResourceManager.GetString("RegistroPago_VerEstadoDeCuenta", resourceCulture);
            }
        }

        public static string RegularizacionInventario_BtnRegularizar
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_BtnRegularizar", resourceCulture);
            }
        }

        public static string RegularizacionInventario_BtnVolver
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_BtnVolver", resourceCulture);
            }
        }

        public static string RegularizacionInventario_ComentariosAjuste
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_ComentariosAjuste", resourceCulture);
            }
        }

        public static string RegularizacionInventario_GridDiferencias_Title
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_GridDiferencias_Title", resourceCulture);
            }
        }

        public static string RegularizacionInventario_GridMovimientos_Title
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_GridMovimientos_Title", resourceCulture);
            }
        }

        public static string RegularizacionInventario_RegularizarXMovimientos
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_RegularizarXMovimientos", resourceCulture);
            }
        }

        public static string RegularizacionInventario_Title
        {
            get {
                return ResourceManager.GetString("RegularizacionInventario_Title", resourceCulture);
            }
        }

        public static string Remito_Edit_EntregarTodoProducto
        {
            get {
                return ResourceManager.GetString("Remito_Edit_EntregarTodoProducto", resourceCulture);
            }
        }

        public static string Remito_Edit_EnviarNoImpreso
        {
            get {
                return ResourceManager.GetString("Remito_Edit_EnviarNoImpreso", resourceCulture);
            }
        }

        public static string Remito_Edit_SKUAbastece
        {
            get {
                return ResourceManager.GetString("Remito_Edit_SKUAbastece", resourceCulture);
            }
        }

        public static string Remito_ProximoNumero
        {
            get {
                return ResourceManager.GetString("Remito_ProximoNumero", resourceCulture);
            }
        }

        public static string RemitoAutorizacionRecepcion
        {
            get {
                return ResourceManager.GetString("RemitoAutorizacionRecepcion", resourceCulture);
            }
        }

        public static string RemitoAutorizacionSurtido
        {
            get {
                return ResourceManager.GetString("RemitoAutorizacionSurtido", resourceCulture);
            }
        }

        public static string RemitoEdit_AccionControlar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_AccionControlar", resourceCulture);
            }
        }

        public static string RemitoEdit_AccionDiferencia
        {
            get {
                return ResourceManager.GetString("RemitoEdit_AccionDiferencia", resourceCulture);
            }
        }

        public static string RemitoEdit_AddOtraUbicacion
        {
            get {
                return ResourceManager.GetString("RemitoEdit_AddOtraUbicacion", resourceCulture);
            }
        }

        public static string RemitoEdit_AgruparProducto
        {
            get {
                return ResourceManager.GetString("RemitoEdit_AgruparProducto", resourceCulture);
            }
        }

        public static string RemitoEdit_AuditarTitle
        {
            get {
                return ResourceManager.GetString("RemitoEdit_AuditarTitle", resourceCulture);
            }
        }

        public static string RemitoEdit_BtnAgregarrUnidadesPendientes
        {
            get {
                return ResourceManager.GetString("RemitoEdit_BtnAgregarrUnidadesPendientes", resourceCulture);
            }
        }

        public static string RemitoEdit_BtnAgregarrUnidadesPendientes_Tooltip
        {
            get {
                return ResourceManager.GetString("RemitoEdit_BtnAgregarrUnidadesPendientes_Tooltip", resourceCulture);
            }
        }

        public static string RemitoEdit_CantidadBultos
        {
            get {
                return ResourceManager.GetString("RemitoEdit_CantidadBultos", resourceCulture);
            }
        }

        public static string RemitoEdit_CantidadEnviar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_CantidadEnviar", resourceCulture);
            }
        }

        public static string RemitoEdit_CheckStockSuficiente
        {
            get {
                return ResourceManager.GetString("RemitoEdit_CheckStockSuficiente", resourceCulture);
            }
        }

        public static string RemitoEdit_Confirmar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Confirmar", resourceCulture);
            }
        }

        public static string RemitoEdit_ConfirmarResolucion
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ConfirmarResolucion", resourceCulture);
            }
        }

        public static string RemitoEdit_ConfirmCambioDepositoOrigen
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ConfirmCambioDepositoOrigen", resourceCulture);
            }
        }

        public static string RemitoEdit_ConfirmReceptionFromManager
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ConfirmReceptionFromManager", resourceCulture);
            }
        }

        public static string RemitoEdit_ConfirmSurtir
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ConfirmSurtir", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlActYCerrar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlActYCerrar", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlActYPend
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlActYPend", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlCheck
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlCheck", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlDiferencias
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlDiferencias", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlDiferencias_ActualizarRemito
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlDiferencias_ActualizarRemito", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlDiferencias_ContinuarControl
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlDiferencias_ContinuarControl", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlDiferencias_Title
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlDiferencias_Title", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlEliminar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlEliminar", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlFinalizar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlFinalizar", resourceCulture);
            }
        }

        public static string RemitoEdit_ControlNegation
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ControlNegation", resourceCulture);
            }
        }

        public static string RemitoEdit_CrearNuevoDespuesDeEnviar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_CrearNuevoDespuesDeEnviar", resourceCulture);
            }
        }

        public static string RemitoEdit_DatosAdicionales
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DatosAdicionales", resourceCulture);
            }
        }

        public static string RemitoEdit_DebeIngresarUbicaciones
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DebeIngresarUbicaciones", resourceCulture);
            }
        }

        public static string RemitoEdit_DebeIngresarUbicacionRecepcion
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DebeIngresarUbicacionRecepcion", resourceCulture);
            }
        }

        public static string RemitoEdit_DepositosDuplicados
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DepositosDuplicados", resourceCulture);
            }
        }

        public static string RemitoEdit_Diferencia
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Diferencia", resourceCulture);
            }
        }

        public static string RemitoEdit_DiferenciasControl
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DiferenciasControl", resourceCulture);
            }
        }

        public static string RemitoEdit_DiferenciasControlConfirm
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DiferenciasControlConfirm", resourceCulture);
            }
        }

        public static string RemitoEdit_DividirRemito
        {
            get {
                return ResourceManager.GetString("RemitoEdit_DividirRemito", resourceCulture);
            }
        }

        public static string RemitoEdit_EmptyFecha
        {
            get {
                return ResourceManager.GetString("RemitoEdit_EmptyFecha", resourceCulture);
            }
        }

        public static string RemitoEdit_Enviar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Enviar", resourceCulture);
            }
        }

        public static string RemitoEdit_EnviarYFacturar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_EnviarYFacturar", resourceCulture);
            }
        }

        public static string RemitoEdit_EnvioDesde
        {
            get {
                return ResourceManager.GetString("RemitoEdit_EnvioDesde", resourceCulture);
            }
        }

        public static string RemitoEdit_EnvioHasta
        {
            get {
                return ResourceManager.GetString("RemitoEdit_EnvioHasta", resourceCulture);
            }
        }

        public static string RemitoEdit_FechaEnviarMayorFechaEstimadaArribo
        {
            get {
                return ResourceManager.GetString("RemitoEdit_FechaEnviarMayorFechaEstimadaArribo", resourceCulture);
            }
        }

        public static string RemitoEdit_FechaImpresionTitle
        {
            get {
                return ResourceManager.GetString("RemitoEdit_FechaImpresionTitle", resourceCulture);
            }
        }

        public static string RemitoEdit_GroupSum
        {
            get {
                return ResourceManager.GetString("RemitoEdit_GroupSum", resourceCulture);
            }
        }

        public static string RemitoEdit_ImportarArticulos
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImportarArticulos", resourceCulture);
            }
        }

        public static string RemitoEdit_ImportData
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImportData", resourceCulture);
            }
        }

        public static string RemitoEdit_ImportDataFromRemito
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImportDataFromRemito", resourceCulture);
            }
        }

        public static string RemitoEdit_ImprimirAntesEnviar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImprimirAntesEnviar", resourceCulture);
            }
        }

        public static string RemitoEdit_ImprimirEtiquetas
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImprimirEtiquetas", resourceCulture);
            }
        }

        public static string RemitoEdit_ImprimirEtiquetasBultos
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ImprimirEtiquetasBultos", resourceCulture);
            }
        }

        public static string RemitoEdit_MaxLineasAlcanzado
        {
            get {
                return ResourceManager.GetString("RemitoEdit_MaxLineasAlcanzado", resourceCulture);
            }
        }

        public static string RemitoEdit_Movimiento
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Movimiento", resourceCulture);
            }
        }

        public static string RemitoEdit_NoEncontradas
        {
            get {
                return ResourceManager.GetString("RemitoEdit_NoEncontradas", resourceCulture);
            }
        }

        public static string RemitoEdit_Origen_Destino_Group_Box
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Origen_Destino_Group_Box", resourceCulture);
            }
        }

        public static string RemitoEdit_PedidoDesde
        {
            get {
                return ResourceManager.GetString("RemitoEdit_PedidoDesde", resourceCulture);
            }
        }

        public static string RemitoEdit_PedidoHasta
        {
            get {
                return ResourceManager.GetString("RemitoEdit_PedidoHasta", resourceCulture);
            }
        }

        public static string RemitoEdit_Recepcionar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Recepcionar", resourceCulture);
            }
        }

        public static string RemitoEdit_RecibidoCompleto
        {
            get {
                return ResourceManager.GetString("RemitoEdit_RecibidoCompleto", resourceCulture);
            }
        }

        public static string RemitoEdit_RecibirTitle
        {
            get {
                return ResourceManager.GetString("RemitoEdit_RecibirTitle", resourceCulture);
            }
        }

        public static string RemitoEdit_ReiniciarControl
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ReiniciarControl", resourceCulture);
            }
        }

        public static string RemitoEdit_Remitir
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Remitir", resourceCulture);
            }
        }

        public static string RemitoEdit_ResolucionDiferencia_DifSinResolver
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ResolucionDiferencia_DifSinResolver", resourceCulture);
            }
        }

        public static string RemitoEdit_Resolver
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Resolver", resourceCulture);
            }
        }

        public static string RemitoEdit_ResolverConfirm
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ResolverConfirm", resourceCulture);
            }
        }

        public static string RemitoEdit_SinPedido
        {
            get {
                return ResourceManager.GetString("RemitoEdit_SinPedido", resourceCulture);
            }
        }

        public static string RemitoEdit_Split
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Split", resourceCulture);
            }
        }

        public static string RemitoEdit_SucursalDestino
        {
            get {
                return ResourceManager.GetString("RemitoEdit_SucursalDestino", resourceCulture);
            }
        }

        public static string RemitoEdit_Sum
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Sum", resourceCulture);
            }
        }

        public static string RemitoEdit_Surtir
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Surtir", resourceCulture);
            }
        }

        public static string RemitoEdit_TipoDocumento
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TipoDocumento", resourceCulture);
            }
        }

        public static string RemitoEdit_TipoRemito
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TipoRemito", resourceCulture);
            }
        }

        public static string RemitoEdit_TipoRemito_NoCliente
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TipoRemito_NoCliente", resourceCulture);
            }
        }

        public static string RemitoEdit_Title
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Title", resourceCulture);
            }
        }

        public static string RemitoEdit_TodoRecibido
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TodoRecibido", resourceCulture);
            }
        }

        public static string RemitoEdit_TotalArticulosEnviar
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TotalArticulosEnviar", resourceCulture);
            }
        }

        public static string RemitoEdit_TotalArticulosEnviarNoCoincideConSumaLineas
        {
            get {
                return ResourceManager.GetString("RemitoEdit_TotalArticulosEnviarNoCoincideConSumaLineas", resourceCulture);
            }
        }

        public static string RemitoEdit_Ubicacion
        {
            get {
                return ResourceManager.GetString("RemitoEdit_Ubicacion", resourceCulture);
            }
        }

        public static string RemitoEdit_UsuarioConfirmacion
        {
            get {
                return ResourceManager.GetString("RemitoEdit_UsuarioConfirmacion", resourceCulture);
            }
        }

        public static string RemitoEdit_VerPrecios
        {
            get {
                return ResourceManager.GetString("RemitoEdit_VerPrecios", resourceCulture);
            }
        }

        public static string RemitoEdit_ViewMayor_SelectDeposito
        {
            get {
                return ResourceManager.GetString("RemitoEdit_ViewMayor_SelectDeposito", resourceCulture);
            }
        }

        public static string RemitoEdito_RecepcionarConDiferencias
        {
            get {
                return ResourceManager.GetString("RemitoEdito_RecepcionarConDiferencias", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_Borrar_Remito_Denegada
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_Borrar_Remito_Denegada", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_Borrar_Remito_Manual_Reason
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_Borrar_Remito_Manual_Reason", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_Borrar_Remito_No_Manual_Reason
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_Borrar_Remito_No_Manual_Reason", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_EliminacionFormadaRemito_Reason
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_EliminacionFormadaRemito_Reason", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_EliminacionForzadaRemito_Denegada
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_EliminacionForzadaRemito_Denegada", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_ModificarDestinoRemito_Denegada
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_ModificarDestinoRemito_Denegada", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_ModificarDestinoRemito_Reason
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_ModificarDestinoRemito_Reason", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_ReImprimirCFE
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_ReImprimirCFE", resourceCulture);
            }
        }

        public static string RemitoSelection_Autorizacion_ReImprimirCFE_Denegada
        {
            get {
                return ResourceManager.GetString("RemitoSelection_Autorizacion_ReImprimirCFE_Denegada", resourceCulture);
            }
        }

        public static string RemitoSelection_BorrarManual
        {
            get {
                return ResourceManager.GetString("RemitoSelection_BorrarManual", resourceCulture);
            }
        }

        public static string RemitoSelection_BorrarManual_Desc
        {
            get {
                return ResourceManager.GetString("RemitoSelection_BorrarManual_Desc", resourceCulture);
            }
        }

        public static string RemitoSelection_BorrarManual_SoloManuales
        {
            get {
                return ResourceManager.GetString("RemitoSelection_BorrarManual_SoloManuales", resourceCulture);
            }
        }

        public static string RemitoSelection_BorrarRemitoOMS
        {
            get {
                return ResourceManager.GetString("RemitoSelection_BorrarRemitoOMS", resourceCulture);
            }
        }

        public static string RemitoSelection_ContinuarRemitosTitulo
        {
            get {
                return ResourceManager.GetString("RemitoSelection_ContinuarRemitosTitulo", resourceCulture);
            }
        }

        public static string RemitoSelection_EliminarRemito
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EliminarRemito", resourceCulture);
            }
        }

        public static string RemitoSelection_EmailCopia
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EmailCopia", resourceCulture);
            }
        }

        public static string RemitoSelection_EnviarArchivosParaImportacion
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EnviarArchivosParaImportacion", resourceCulture);
            }
        }

        public static string RemitoSelection_EnviarRemitoMail
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EnviarRemitoMail", resourceCulture);
            }
        }

        public static string RemitoSelection_EnviarRemitoPorMailPopup_Title
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EnviarRemitoPorMailPopup_Title", resourceCulture);
            }
        }

        public static string RemitoSelection_EnvioRemitosTitulo
        {
            get {
                return ResourceManager.GetString("RemitoSelection_EnvioRemitosTitulo", resourceCulture);
            }
        }

        public static string RemitoSelection_ExportOrdenCSV
        {
            get {
                return ResourceManager.GetString("RemitoSelection_ExportOrdenCSV", resourceCulture);
            }
        }

        public static string RemitoSelection_ExportRemitoCSV
        {
            get {
                return ResourceManager.GetString("RemitoSelection_ExportRemitoCSV", resourceCulture);
            }
        }

        public static string RemitoSelection_FirmarRemitos
        {
            get {
                return ResourceManager.GetString("RemitoSelection_FirmarRemitos", resourceCulture);
            }
        }

        public static string RemitoSelection_FirmarRemitos_ErrorContinue
        {
            get {
                return ResourceManager.GetString("RemitoSelection_FirmarRemitos_ErrorContinue", resourceCulture);
            }
        }

        public static string RemitoSelection_FirmarRemitos_NoHayRemitosPendientesDeFirma
        {
            get {
                return ResourceManager.GetString("RemitoSelection_FirmarRemitos_NoHayRemitosPendientesDeFirma", resourceCulture);
            }
        }

        public static string RemitoSelection_FirmarRemitos_Result
        {
            get {
                return ResourceManager.GetString("RemitoSelection_FirmarRemitos_Result", resourceCulture);
            }
        }

        public static string RemitoSelection_ForzarEliminacion
        {
            get {
                return ResourceManager.GetString("RemitoSelection_ForzarEliminacion", resourceCulture);
            }
        }

        public static string RemitoSelection_GenerarDevolucion
        {
            get {
                return ResourceManager.GetString("RemitoSelection_GenerarDevolucion", resourceCulture);
            }
        }

        public static string RemitoSelection_GenerarDevolucionCliente
        {
            get {
                return ResourceManager.GetString("RemitoSelection_GenerarDevolucionCliente", resourceCulture);
            }
        }

        public static string RemitoSelection_No_Se_Puede_Borrar_Remito
        {
            get {
                return ResourceManager.GetString("RemitoSelection_No_Se_Puede_Borrar_Remito", resourceCulture);
            }
        }

        public static string RemitoSelection_RecepcionarCompleto
        {
            get {
                return ResourceManager.GetString("RemitoSelection_RecepcionarCompleto", resourceCulture);
            }
        }

        public static string RemitoSelection_ReimprimirCFE
        {
            get {
                return ResourceManager.GetString("RemitoSelection_ReimprimirCFE", resourceCulture);
            }
        }
    }
}
