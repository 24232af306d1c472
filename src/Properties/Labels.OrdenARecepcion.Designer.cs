namespace MileLio.Commons.UI.Properties {
    public partial class Labels {
        
        public static string OrdenEdit_ConfirmationMsg {
            get {
                return ResourceManager.GetString("OrdenEdit_ConfirmationMsg", resourceCulture);
            }
        }
        
        public static string OrdenEdit_DatosEntrega {
            get {
                return ResourceManager.GetString("OrdenEdit_DatosEntrega", resourceCulture);
            }
        }
        
        public static string OrdenEdit_DiferenciasControl {
            get {
                return ResourceManager.GetString("OrdenEdit_DiferenciasControl", resourceCulture);
            }
        }
        
        public static string OrdenEdit_DiferenciasControlConfirm {
            get {
                return ResourceManager.GetString("OrdenEdit_DiferenciasControlConfirm", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EliminarArtRecepcionado {
            get {
                return ResourceManager.GetString("OrdenEdit_EliminarArtRecepcionado", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EliminarConStockCerrado {
            get {
                return ResourceManager.GetString("OrdenEdit_EliminarConStockCerrado", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EmptyDepositoIngreso {
            get {
                return ResourceManager.GetString("OrdenEdit_EmptyDepositoIngreso", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EmptyFechaDocProveedor {
            get {
                return ResourceManager.GetString("OrdenEdit_EmptyFechaDocProveedor", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EmptyFechaRecepcionReal {
            get {
                return ResourceManager.GetString("OrdenEdit_EmptyFechaRecepcionReal", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EmptyNroDocProveedor {
            get {
                return ResourceManager.GetString("OrdenEdit_EmptyNroDocProveedor", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EntregaParcialExistente {
            get {
                return ResourceManager.GetString("OrdenEdit_EntregaParcialExistente", resourceCulture);
            }
        }
        
        public static string OrdenEdit_EntregasParciales {
            get {
                return ResourceManager.GetString("OrdenEdit_EntregasParciales", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ImporteTotal {
            get {
                return ResourceManager.GetString("OrdenEdit_ImporteTotal", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ImprimirEtiquetas {
            get {
                return ResourceManager.GetString("OrdenEdit_ImprimirEtiquetas", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ModificarConStockCerrado {
            get {
                return ResourceManager.GetString("OrdenEdit_ModificarConStockCerrado", resourceCulture);
            }
        }
        
        public static string OrdenEdit_RemitoIngreso_EntregasParcialesGroup {
            get {
                return ResourceManager.GetString("OrdenEdit_RemitoIngreso_EntregasParcialesGroup", resourceCulture);
            }
        }
        
        public static string OrdenEdit_RemitoIngreso_Title {
            get {
                return ResourceManager.GetString("OrdenEdit_RemitoIngreso_Title", resourceCulture);
            }
        }
        
        public static string OrdenEdit_RemoveEntregaParcial {
            get {
                return ResourceManager.GetString("OrdenEdit_RemoveEntregaParcial", resourceCulture);
            }
        }
        
        public static string OrdenEdit_RemoveEntregaParcial_Confirmation {
            get {
                return ResourceManager.GetString("OrdenEdit_RemoveEntregaParcial_Confirmation", resourceCulture);
            }
        }
        
        public static string OrdenEdit_SeleccionDeposito_Tittle {
            get {
                return ResourceManager.GetString("OrdenEdit_SeleccionDeposito_Tittle", resourceCulture);
            }
        }
        
        public static string OrdenEdit_TipoRemitoIngreso {
            get {
                return ResourceManager.GetString("OrdenEdit_TipoRemitoIngreso", resourceCulture);
            }
        }
        
        public static string OrdenEdit_Title {
            get {
                return ResourceManager.GetString("OrdenEdit_Title", resourceCulture);
            }
        }
        
        public static string OrdenEdit_TittleRecepcionOrden {
            get {
                return ResourceManager.GetString("OrdenEdit_TittleRecepcionOrden", resourceCulture);
            }
        }
        
        public static string OrdenEdit_TotalArticulos {
            get {
                return ResourceManager.GetString("OrdenEdit_TotalArticulos", resourceCulture);
            }
        }
        
        public static string OrdenEdit_TotalArticulosNoCoincideConSumaLineas {
            get {
                return ResourceManager.GetString("OrdenEdit_TotalArticulosNoCoincideConSumaLineas", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ValuacionPrecio {
            get {
                return ResourceManager.GetString("OrdenEdit_ValuacionPrecio", resourceCulture);
            }
        }
        
        public static string OrdenEdit_YaRecibido {
            get {
                return ResourceManager.GetString("OrdenEdit_YaRecibido", resourceCulture);
            }
        }
        
        public static string OrdenEntregaParcialSelection_MostrarFinalizadas {
            get {
                return ResourceManager.GetString("OrdenEntregaParcialSelection_MostrarFinalizadas", resourceCulture);
            }
        }
        
        public static string OrdenSelection_AbrirOrden {
            get {
                return ResourceManager.GetString("OrdenSelection_AbrirOrden", resourceCulture);
            }
        }
        
        public static string OrdenSelection_CerrarOrden {
            get {
                return ResourceManager.GetString("OrdenSelection_CerrarOrden", resourceCulture);
            }
        }
        
        public static string OrdenSelection_Entregado {
            get {
                return ResourceManager.GetString("OrdenSelection_Entregado", resourceCulture);
            }
        }
        
        public static string OrdenSelection_MostrarAbiertas {
            get {
                return ResourceManager.GetString("OrdenSelection_MostrarAbiertas", resourceCulture);
            }
        }
        
        public static string OrdenSelection_OrdenDesde {
            get {
                return ResourceManager.GetString("OrdenSelection_OrdenDesde", resourceCulture);
            }
        }
        
        public static string OrdenSelection_OrdenHasta {
            get {
                return ResourceManager.GetString("OrdenSelection_OrdenHasta", resourceCulture);
            }
        }
        
        public static string OrdenSelection_Pendiente {
            get {
                return ResourceManager.GetString("OrdenSelection_Pendiente", resourceCulture);
            }
        }
        
        public static string OrdenSelection_Recepcionar {
            get {
                return ResourceManager.GetString("OrdenSelection_Recepcionar", resourceCulture);
            }
        }
        
        public static string OrdenSelection_RemitoIngreso_Title {
            get {
                return ResourceManager.GetString("OrdenSelection_RemitoIngreso_Title", resourceCulture);
            }
        }
        
        public static string OrdenSelection_TipoOrden {
            get {
                return ResourceManager.GetString("OrdenSelection_TipoOrden", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_AgregarFalla {
            get {
                return ResourceManager.GetString("PasajeCalidad_AgregarFalla", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_CalidadDesde {
            get {
                return ResourceManager.GetString("PasajeCalidad_CalidadDesde", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_CalidadHacia {
            get {
                return ResourceManager.GetString("PasajeCalidad_CalidadHacia", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_CalidadNueva {
            get {
                return ResourceManager.GetString("PasajeCalidad_CalidadNueva", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Cantidad {
            get {
                return ResourceManager.GetString("PasajeCalidad_Cantidad", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_CodigoTitle {
            get {
                return ResourceManager.GetString("PasajeCalidad_CodigoTitle", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_EmptyFallasConfirmation {
            get {
                return ResourceManager.GetString("PasajeCalidad_EmptyFallasConfirmation", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_EmptyReporteImpConfirmation {
            get {
                return ResourceManager.GetString("PasajeCalidad_EmptyReporteImpConfirmation", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_ImpresionEtiqueta {
            get {
                return ResourceManager.GetString("PasajeCalidad_ImpresionEtiqueta", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_IngreseSKU {
            get {
                return ResourceManager.GetString("PasajeCalidad_IngreseSKU", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Motivo {
            get {
                return ResourceManager.GetString("PasajeCalidad_Motivo", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_MovimientoEn {
            get {
                return ResourceManager.GetString("PasajeCalidad_MovimientoEn", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_Producto {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_Producto", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_SKU {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_SKU", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_SKU_Creado {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_SKU_Creado", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_SKU_Existia {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_SKU_Existia", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_SKUsProducto_Creado {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_SKUsProducto_Creado", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Nueva_SKUsProducto_Existia {
            get {
                return ResourceManager.GetString("PasajeCalidad_Nueva_SKUsProducto_Existia", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Pasaje {
            get {
                return ResourceManager.GetString("PasajeCalidad_Pasaje", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_PasajeOK {
            get {
                return ResourceManager.GetString("PasajeCalidad_PasajeOK", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_StockCantidadDestino {
            get {
                return ResourceManager.GetString("PasajeCalidad_StockCantidadDestino", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_TabNueva {
            get {
                return ResourceManager.GetString("PasajeCalidad_TabNueva", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_TabPasaje {
            get {
                return ResourceManager.GetString("PasajeCalidad_TabPasaje", resourceCulture);
            }
        }
        
        public static string PasajeCalidad_Title {
            get {
                return ResourceManager.GetString("PasajeCalidad_Title", resourceCulture);
            }
        }
        
        public static string Password_Menos4Digitos {
            get {
                return ResourceManager.GetString("Password_Menos4Digitos", resourceCulture);
            }
        }
        
        public static string PedidoEdit_AceptarPedido {
            get {
                return ResourceManager.GetString("PedidoEdit_AceptarPedido", resourceCulture);
            }
        }
        
        public static string PedidoEdit_AddDir {
            get {
                return ResourceManager.GetString("PedidoEdit_AddDir", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Agregar {
            get {
                return ResourceManager.GetString("PedidoEdit_Agregar", resourceCulture);
            }
        }
        
        public static string PedidoEdit_AgregarPorCurva {
            get {
                return ResourceManager.GetString("PedidoEdit_AgregarPorCurva", resourceCulture);
            }
        }
        
        public static string PedidoEdit_AgregarSKUPorCurvaTalles {
            get {
                return ResourceManager.GetString("PedidoEdit_AgregarSKUPorCurvaTalles", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_CambiarPrecioSKU_Reason {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_CambiarPrecioSKU_Reason", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_CambiarPrecioSKUText {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_CambiarPrecioSKUText", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_CambioPrecioDenegada {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_CambioPrecioDenegada", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCredito {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCredito", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCreditoDenegada {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCreditoDenegada", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCreditoText {
            get {
                return ResourceManager.GetString("PedidoEdit_Autorizacion_PermitirPedidoAClienteSinCreditoText", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Borrar {
            get {
                return ResourceManager.GetString("PedidoEdit_Borrar", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Cancel {
            get {
                return ResourceManager.GetString("PedidoEdit_Cancel", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Cantidad {
            get {
                return ResourceManager.GetString("PedidoEdit_Cantidad", resourceCulture);
            }
        }
        
        public static string PedidoEdit_CantidadPendiente {
            get {
                return ResourceManager.GetString("PedidoEdit_CantidadPendiente", resourceCulture);
            }
        }
        
        public static string PedidoEdit_CerrarNuevo {
            get {
                return ResourceManager.GetString("PedidoEdit_CerrarNuevo", resourceCulture);
            }
        }
        
        public static string PedidoEdit_ClienteMayoristaLimiteCredito {
            get {
                return ResourceManager.GetString("PedidoEdit_ClienteMayoristaLimiteCredito", resourceCulture);
            }
        }
        
        public static string PedidoEdit_ConfirmarPorSolicitante {
            get {
                return ResourceManager.GetString("PedidoEdit_ConfirmarPorSolicitante", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Count {
            get {
                return ResourceManager.GetString("PedidoEdit_Count", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Destino {
            get {
                return ResourceManager.GetString("PedidoEdit_Destino", resourceCulture);
            }
        }
        
        public static string PedidoEdit_EmailNotificaciones {
            get {
                return ResourceManager.GetString("PedidoEdit_EmailNotificaciones", resourceCulture);
            }
        }
        
        public static string PedidoEdit_EscanearCodigoArticulos {
            get {
                return ResourceManager.GetString("PedidoEdit_EscanearCodigoArticulos", resourceCulture);
            }
        }
        
        public static string PedidoEdit_EstadoPedido {
            get {
                return ResourceManager.GetString("PedidoEdit_EstadoPedido", resourceCulture);
            }
        }
        
        public static string PedidoEdit_ExistenRemitoSinConfirmar {
            get {
                return ResourceManager.GetString("PedidoEdit_ExistenRemitoSinConfirmar", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Grilla {
            get {
                return ResourceManager.GetString("PedidoEdit_Grilla", resourceCulture);
            }
        }
        
        public static string PedidoEdit_NoAbastecerMayorPedidaError {
            get {
                return ResourceManager.GetString("PedidoEdit_NoAbastecerMayorPedidaError", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Reactivar {
            get {
                return ResourceManager.GetString("PedidoEdit_Reactivar", resourceCulture);
            }
        }
        
        public static string PedidoEdit_ServirPedido {
            get {
                return ResourceManager.GetString("PedidoEdit_ServirPedido", resourceCulture);
            }
        }
        
        public static string PedidoEdit_SucursalesDuplicadas {
            get {
                return ResourceManager.GetString("PedidoEdit_SucursalesDuplicadas", resourceCulture);
            }
        }
        
        public static string PedidoEdit_SucursalOrigenEqualsSucursalLogged {
            get {
                return ResourceManager.GetString("PedidoEdit_SucursalOrigenEqualsSucursalLogged", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Sum {
            get {
                return ResourceManager.GetString("PedidoEdit_Sum", resourceCulture);
            }
        }
        
        public static string PedidoEdit_SuPedido {
            get {
                return ResourceManager.GetString("PedidoEdit_SuPedido", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TipMailNotificaciones {
            get {
                return ResourceManager.GetString("PedidoEdit_TipMailNotificaciones", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TipoDocRemito {
            get {
                return ResourceManager.GetString("PedidoEdit_TipoDocRemito", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TipoEntreEmpresas_NoExistenSucursales {
            get {
                return ResourceManager.GetString("PedidoEdit_TipoEntreEmpresas_NoExistenSucursales", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TipoPedido {
            get {
                return ResourceManager.GetString("PedidoEdit_TipoPedido", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TipSucursalOrigen {
            get {
                return ResourceManager.GetString("PedidoEdit_TipSucursalOrigen", resourceCulture);
            }
        }
        
        public static string PedidoEdit_Title {
            get {
                return ResourceManager.GetString("PedidoEdit_Title", resourceCulture);
            }
        }
        
        public static string PedidoEdit_TotalSum {
            get {
                return ResourceManager.GetString("PedidoEdit_TotalSum", resourceCulture);
            }
        }
        
        public static string PedidoEditAddPorCurvaPopup_CantidadCurvas {
            get {
                return ResourceManager.GetString("PedidoEditAddPorCurvaPopup_CantidadCurvas", resourceCulture);
            }
        }
        
        public static string PedidoEditAddPorCurvaPopup_Categorias {
            get {
                return ResourceManager.GetString("PedidoEditAddPorCurvaPopup_Categorias", resourceCulture);
            }
        }
        
        public static string PedidoEditAddPorCurvaPopup_Title {
            get {
                return ResourceManager.GetString("PedidoEditAddPorCurvaPopup_Title", resourceCulture);
            }
        }
        
        public static string PedidoSelection_AbrirPedido {
            get {
                return ResourceManager.GetString("PedidoSelection_AbrirPedido", resourceCulture);
            }
        }
        
        public static string PedidoSelection_AsignarUsuarioPicking {
            get {
                return ResourceManager.GetString("PedidoSelection_AsignarUsuarioPicking", resourceCulture);
            }
        }
        
        public static string PedidoSelection_AvisoCopiaPedido {
            get {
                return ResourceManager.GetString("PedidoSelection_AvisoCopiaPedido", resourceCulture);
            }
        }
        
        public static string PedidoSelection_CantidadPendiente {
            get {
                return ResourceManager.GetString("PedidoSelection_CantidadPendiente", resourceCulture);
            }
        }
        
        public static string PedidoSelection_CantidadServida {
            get {
                return ResourceManager.GetString("PedidoSelection_CantidadServida", resourceCulture);
            }
        }
        
        public static string PedidoSelection_CerrarPedido {
            get {
                return ResourceManager.GetString("PedidoSelection_CerrarPedido", resourceCulture);
            }
        }
        
        public static string PedidoSelection_CerrarPedidosSeleccionados {
            get {
                return ResourceManager.GetString("PedidoSelection_CerrarPedidosSeleccionados", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ClienteYSucursal {
            get {
                return ResourceManager.GetString("PedidoSelection_ClienteYSucursal", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ConfirmacionCerrarPedidos {
            get {
                return ResourceManager.GetString("PedidoSelection_ConfirmacionCerrarPedidos", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ConfirmacionReAsignarSucursalPedidos {
            get {
                return ResourceManager.GetString("PedidoSelection_ConfirmacionReAsignarSucursalPedidos", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ConfirmarPedido {
            get {
                return ResourceManager.GetString("PedidoSelection_ConfirmarPedido", resourceCulture);
            }
        }
        
        public static string PedidoSelection_DesasignarUsuarioPicking {
            get {
                return ResourceManager.GetString("PedidoSelection_DesasignarUsuarioPicking", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ErrorReAsignarSucursalPedidos {
            get {
                return ResourceManager.GetString("PedidoSelection_ErrorReAsignarSucursalPedidos", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ModificarObservaciones {
            get {
                return ResourceManager.GetString("PedidoSelection_ModificarObservaciones", resourceCulture);
            }
        }
        
        public static string PedidoSelection_MostrarCancelados {
            get {
                return ResourceManager.GetString("PedidoSelection_MostrarCancelados", resourceCulture);
            }
        }
        
        public static string PedidoSelection_MostrarPedidosSinAceptarPorSolicitante {
            get {
                return ResourceManager.GetString("PedidoSelection_MostrarPedidosSinAceptarPorSolicitante", resourceCulture);
            }
        }
        
        public static string PedidoSelection_PedidoDesde {
            get {
                return ResourceManager.GetString("PedidoSelection_PedidoDesde", resourceCulture);
            }
        }
        
        public static string PedidoSelection_PedidoHasta {
            get {
                return ResourceManager.GetString("PedidoSelection_PedidoHasta", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ReImprimir {
            get {
                return ResourceManager.GetString("PedidoSelection_ReImprimir", resourceCulture);
            }
        }
        
        public static string PedidoSelection_ReplicarPedido {
            get {
                return ResourceManager.GetString("PedidoSelection_ReplicarPedido", resourceCulture);
            }
        }
        
        public static string PedidoSelection_RollbackPedidoConfirmation {
            get {
                return ResourceManager.GetString("PedidoSelection_RollbackPedidoConfirmation", resourceCulture);
            }
        }
        
        public static string PedidoSelection_TipoFiltroTitle {
            get {
                return ResourceManager.GetString("PedidoSelection_TipoFiltroTitle", resourceCulture);
            }
        }
        
        public static string PedidoSelection_UsuarioPicking {
            get {
                return ResourceManager.GetString("PedidoSelection_UsuarioPicking", resourceCulture);
            }
        }
        
        public static string PedidoSelection_VolverEstadoAnterior {
            get {
                return ResourceManager.GetString("PedidoSelection_VolverEstadoAnterior", resourceCulture);
            }
        }
        
        public static string PedidosPull_Title {
            get {
                return ResourceManager.GetString("PedidosPull_Title", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowColumnGrandTotals {
            get {
                return ResourceManager.GetString("PivotGrid_ShowColumnGrandTotals", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowColumnTotals {
            get {
                return ResourceManager.GetString("PivotGrid_ShowColumnTotals", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowColumnTotalsLocation {
            get {
                return ResourceManager.GetString("PivotGrid_ShowColumnTotalsLocation", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowRowGrandTotals {
            get {
                return ResourceManager.GetString("PivotGrid_ShowRowGrandTotals", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowRowTotalsLocation {
            get {
                return ResourceManager.GetString("PivotGrid_ShowRowTotalsLocation", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowTopValue {
            get {
                return ResourceManager.GetString("PivotGrid_ShowTopValue", resourceCulture);
            }
        }
        
        public static string PivotGrid_ShowTopValueShowOthers {
            get {
                return ResourceManager.GetString("PivotGrid_ShowTopValueShowOthers", resourceCulture);
            }
        }
        
        public static string PivotGrid_TopValueLabel {
            get {
                return ResourceManager.GetString("PivotGrid_TopValueLabel", resourceCulture);
            }
        }
        
        public static string PivotTable_ClearFilter {
            get {
                return ResourceManager.GetString("PivotTable_ClearFilter", resourceCulture);
            }
        }
        
        public static string PivotTable_FieldWidht {
            get {
                return ResourceManager.GetString("PivotTable_FieldWidht", resourceCulture);
            }
        }
        
        public static string PivotTable_SummaryCellFormat {
            get {
                return ResourceManager.GetString("PivotTable_SummaryCellFormat", resourceCulture);
            }
        }
        
        public static string PivotTable_SummaryDataType {
            get {
                return ResourceManager.GetString("PivotTable_SummaryDataType", resourceCulture);
            }
        }
        
        public static string PivotTable_SummaryDisplayType {
            get {
                return ResourceManager.GetString("PivotTable_SummaryDisplayType", resourceCulture);
            }
        }
        
        public static string PivotTable_SummaryMode {
            get {
                return ResourceManager.GetString("PivotTable_SummaryMode", resourceCulture);
            }
        }
        
        public static string PivotTable_TypeSumarry {
            get {
                return ResourceManager.GetString("PivotTable_TypeSumarry", resourceCulture);
            }
        }
        
        public static string PreciosProveedor_Grid {
            get {
                return ResourceManager.GetString("PreciosProveedor_Grid", resourceCulture);
            }
        }
        
        public static string PreciosProveedor_SearchError {
            get {
                return ResourceManager.GetString("PreciosProveedor_SearchError", resourceCulture);
            }
        }
        
        public static string PreciosProveedor_Title {
            get {
                return ResourceManager.GetString("PreciosProveedor_Title", resourceCulture);
            }
        }
        
        public static string PrestamoSelection_IniciarDevolucion {
            get {
                return ResourceManager.GetString("PrestamoSelection_IniciarDevolucion", resourceCulture);
            }
        }
        
        public static string PrestamoSelection_IniciarFactura {
            get {
                return ResourceManager.GetString("PrestamoSelection_IniciarFactura", resourceCulture);
            }
        }
        
        public static string PrestamoSelection_RealizarPrestamo {
            get {
                return ResourceManager.GetString("PrestamoSelection_RealizarPrestamo", resourceCulture);
            }
        }
        
        public static string PrestamoSelection_ReImprimir {
            get {
                return ResourceManager.GetString("PrestamoSelection_ReImprimir", resourceCulture);
            }
        }
        
        public static string PrestamoSelection_Title {
            get {
                return ResourceManager.GetString("PrestamoSelection_Title", resourceCulture);
            }
        }
        
        public static string PreviewPedido_Title {
            get {
                return ResourceManager.GetString("PreviewPedido_Title", resourceCulture);
            }
        }
        
        public static string Principal_GadgetWindowBar {
            get {
                return ResourceManager.GetString("Principal_GadgetWindowBar", resourceCulture);
            }
        }
        
        public static string Principal_MenuFacturaCompra_PopupTitle {
            get {
                return ResourceManager.GetString("Principal_MenuFacturaCompra_PopupTitle", resourceCulture);
            }
        }
        
        public static string PrincipalBase_Cerrar {
            get {
                return ResourceManager.GetString("PrincipalBase_Cerrar", resourceCulture);
            }
        }
        
        public static string PrincipalBase_SincronizarCerrar {
            get {
                return ResourceManager.GetString("PrincipalBase_SincronizarCerrar", resourceCulture);
            }
        }
        
        public static string PrintDocumentConfirm {
            get {
                return ResourceManager.GetString("PrintDocumentConfirm", resourceCulture);
            }
        }
        
        public static string PrintingStatus_NombreArticulo {
            get {
                return ResourceManager.GetString("PrintingStatus_NombreArticulo", resourceCulture);
            }
        }
        
        public static string PrintStatus_CantidadImpresos {
            get {
                return ResourceManager.GetString("PrintStatus_CantidadImpresos", resourceCulture);
            }
        }
        
        public static string Producto {
            get {
                return ResourceManager.GetString("Producto", resourceCulture);
            }
        }
        
        public static string ProductoFilter_ALiquidar {
            get {
                return ResourceManager.GetString("ProductoFilter_ALiquidar", resourceCulture);
            }
        }
        
        public static string ProductoFilter_AllUnidadesGestionsItem {
            get {
                return ResourceManager.GetString("ProductoFilter_AllUnidadesGestionsItem", resourceCulture);
            }
        }
        
        public static string ProductoFilter_BuscarTexto {
            get {
                return ResourceManager.GetString("ProductoFilter_BuscarTexto", resourceCulture);
            }
        }
        
        public static string ProductoFilter_BusquedaAvamzada {
            get {
                return ResourceManager.GetString("ProductoFilter_BusquedaAvamzada", resourceCulture);
            }
        }
        
        public static string ProductoFilter_BusquedaSimple {
            get {
                return ResourceManager.GetString("ProductoFilter_BusquedaSimple", resourceCulture);
            }
        }
        
        public static string ProductoFilter_Filtro {
            get {
                return ResourceManager.GetString("ProductoFilter_Filtro", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirCategorias {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirCategorias", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirImagenes {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirImagenes", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirInactivos {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirInactivos", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirPrecios {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirPrecios", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirStock {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirStock", resourceCulture);
            }
        }
        
        public static string ProductoFilter_IncluirStockEmpresa {
            get {
                return ResourceManager.GetString("ProductoFilter_IncluirStockEmpresa", resourceCulture);
            }
        }
        
        public static string ProductoFilter_SKU_Property_Nombre {
            get {
                return ResourceManager.GetString("ProductoFilter_SKU_Property_Nombre", resourceCulture);
            }
        }
        
        public static string ProductoFilter_SKU_Property_ProductoCodigo {
            get {
                return ResourceManager.GetString("ProductoFilter_SKU_Property_ProductoCodigo", resourceCulture);
            }
        }
        
        public static string Property_SucursalStock {
            get {
                return ResourceManager.GetString("Property_SucursalStock", resourceCulture);
            }
        }
        
        public static string RecepcionOrdenEntregaParcial_AfectarStock {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_AfectarStock", resourceCulture);
            }
        }
        
        public static string RecepcionOrdenEntregaParcial_CodigoBarras {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_CodigoBarras", resourceCulture);
            }
        }
        
        public static string RecepcionOrdenEntregaParcial_EmptyDepositoUbicacion {
            get {
                return ResourceManager.GetString("RecepcionOrdenEntregaParcial_EmptyDepositoUbicacion", resourceCulture);
            }
        }
    }
}
