namespace MileLio.Commons.UI.Properties
{
    /// <summary>
    ///   Strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Labels {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Null keeps the lookups on the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture = null;
        
        /// <summary>
        ///   Reads the strings of Properties/Labels.resx, embedded as MileLio.Commons.UI.Properties.Labels.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new global::System.Resources.ResourceManager("MileLio.Commons.UI.Properties.Labels", typeof(Labels).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string ClienteMayorista_PersonaContacto {
            get {
                return ResourceManager.GetString("ClienteMayorista_PersonaContacto", resourceCulture);
            }
        }
        
        public static string ClienteMayorista_RemitoPorDefecto {
            get {
                return ResourceManager.GetString("ClienteMayorista_RemitoPorDefecto", resourceCulture);
            }
        }
        
        public static string ClienteMayorista_TelMail {
            get {
                return ResourceManager.GetString("ClienteMayorista_TelMail", resourceCulture);
            }
        }
        
        public static string ClienteMayoristaEdit_ClienteSinDireccion {
            get {
                return ResourceManager.GetString("ClienteMayoristaEdit_ClienteSinDireccion", resourceCulture);
            }
        }
        
        public static string ClienteMayoristaEdit_DatosEmpresa {
            get {
                return ResourceManager.GetString("ClienteMayoristaEdit_DatosEmpresa", resourceCulture);
            }
        }
        
        public static string ClienteMayoristaEdit_Title {
            get {
                return ResourceManager.GetString("ClienteMayoristaEdit_Title", resourceCulture);
            }
        }
        
        public static string ClienteMayoristaEdit_VerSaldo {
            get {
                return ResourceManager.GetString("ClienteMayoristaEdit_VerSaldo", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_CambiarClasificacion {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_CambiarClasificacion", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Contacto {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Contacto", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_CuponYaUtilizado {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_CuponYaUtilizado", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Datos {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Datos", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_DireccionRequeridaError {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_DireccionRequeridaError", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_EnviarCupon {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_EnviarCupon", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Fecha_NoIngresar {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Fecha_NoIngresar", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_General {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_General", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_GridColumn_UtilizadosPromo {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_GridColumn_UtilizadosPromo", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Inscripto_DireccionesVacio {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Inscripto_DireccionesVacio", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Inscripto_RazonSocalVacia {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Inscripto_RazonSocalVacia", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Inscripto_RUTVacio {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Inscripto_RUTVacio", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_ModificarPuntos {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_ModificarPuntos", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_NoExisteCuponCliente {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_NoExisteCuponCliente", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Otros {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Otros", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_Title {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_Title", resourceCulture);
            }
        }
        
        public static string ClienteRetailEdit_ValidateSexoCliente {
            get {
                return ResourceManager.GetString("ClienteRetailEdit_ValidateSexoCliente", resourceCulture);
            }
        }
        
        public static string ClienteRetailSelection_Autorizacion_ConvertirCliAEmp {
            get {
                return ResourceManager.GetString("ClienteRetailSelection_Autorizacion_ConvertirCliAEmp", resourceCulture);
            }
        }
        
        public static string ClienteRetailSelection_CrearEmpleado {
            get {
                return ResourceManager.GetString("ClienteRetailSelection_CrearEmpleado", resourceCulture);
            }
        }
        
        public static string ClienteRetailSelection_ModificarAEmpleado {
            get {
                return ResourceManager.GetString("ClienteRetailSelection_ModificarAEmpleado", resourceCulture);
            }
        }
        
        public static string ClienteSelection_TipoCliente {
            get {
                return ResourceManager.GetString("ClienteSelection_TipoCliente", resourceCulture);
            }
        }
        
        public static string ClienteSelection_Todos {
            get {
                return ResourceManager.GetString("ClienteSelection_Todos", resourceCulture);
            }
        }
        
        public static string ClienteSelectionEdit_TipEmpleado {
            get {
                return ResourceManager.GetString("ClienteSelectionEdit_TipEmpleado", resourceCulture);
            }
        }
        
        public static string ClienteSelectionEdit_TipMayorista {
            get {
                return ResourceManager.GetString("ClienteSelectionEdit_TipMayorista", resourceCulture);
            }
        }
        
        public static string ClienteSelectionEdit_TipoCliente {
            get {
                return ResourceManager.GetString("ClienteSelectionEdit_TipoCliente", resourceCulture);
            }
        }
        
        public static string ClienteSelectionEdit_TipRetail {
            get {
                return ResourceManager.GetString("ClienteSelectionEdit_TipRetail", resourceCulture);
            }
        }
        
        public static string ComboBoxEdit_EmptyItem {
            get {
                return ResourceManager.GetString("ComboBoxEdit_EmptyItem", resourceCulture);
            }
        }
        
        public static string ComboBoxTree_DefaultRequiredField {
            get {
                return ResourceManager.GetString("ComboBoxTree_DefaultRequiredField", resourceCulture);
            }
        }
        
        public static string CompensacionStock_AutIgualCantidad {
            get {
                return ResourceManager.GetString("CompensacionStock_AutIgualCantidad", resourceCulture);
            }
        }
        
        public static string CompensacionStock_AutIgualCantidadPrecio {
            get {
                return ResourceManager.GetString("CompensacionStock_AutIgualCantidadPrecio", resourceCulture);
            }
        }
        
        public static string CompensacionStock_ClearMovimientos {
            get {
                return ResourceManager.GetString("CompensacionStock_ClearMovimientos", resourceCulture);
            }
        }
        
        public static string CompensacionStock_ConfirmarMovimientos {
            get {
                return ResourceManager.GetString("CompensacionStock_ConfirmarMovimientos", resourceCulture);
            }
        }
        
        public static string CompensacionStock_LimpiarMovimientosMessage {
            get {
                return ResourceManager.GetString("CompensacionStock_LimpiarMovimientosMessage", resourceCulture);
            }
        }
        
        public static string CompensacionStock_MovimientosGeneradosCorrectamente {
            get {
                return ResourceManager.GetString("CompensacionStock_MovimientosGeneradosCorrectamente", resourceCulture);
            }
        }
        
        public static string CompensacionStock_NoExistenMovimientos {
            get {
                return ResourceManager.GetString("CompensacionStock_NoExistenMovimientos", resourceCulture);
            }
        }
        
        public static string CompensacionStock_ReiniciarMovimientosMessage {
            get {
                return ResourceManager.GetString("CompensacionStock_ReiniciarMovimientosMessage", resourceCulture);
            }
        }
        
        public static string CompensacionStock_SinPermisosCompensacionDifCantidad {
            get {
                return ResourceManager.GetString("CompensacionStock_SinPermisosCompensacionDifCantidad", resourceCulture);
            }
        }
        
        public static string CompensacionStock_SinPermisosCompensacionDifCantidadPrecio {
            get {
                return ResourceManager.GetString("CompensacionStock_SinPermisosCompensacionDifCantidadPrecio", resourceCulture);
            }
        }
        
        public static string CompensacionStock_SumaMovimientosDifCero {
            get {
                return ResourceManager.GetString("CompensacionStock_SumaMovimientosDifCero", resourceCulture);
            }
        }
        
        public static string CompensacionStock_Title {
            get {
                return ResourceManager.GetString("CompensacionStock_Title", resourceCulture);
            }
        }
        
        public static string Confirm_DocumentDateIsNotPrintDate {
            get {
                return ResourceManager.GetString("Confirm_DocumentDateIsNotPrintDate", resourceCulture);
            }
        }
        
        public static string Confirm_SaveToPrint {
            get {
                return ResourceManager.GetString("Confirm_SaveToPrint", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_AddProductos {
            get {
                return ResourceManager.GetString("ConsolidadoStock_AddProductos", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_AgruparProducto {
            get {
                return ResourceManager.GetString("ConsolidadoStock_AgruparProducto", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_CambiarVista {
            get {
                return ResourceManager.GetString("ConsolidadoStock_CambiarVista", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_CodProducto {
            get {
                return ResourceManager.GetString("ConsolidadoStock_CodProducto", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_GridTitle {
            get {
                return ResourceManager.GetString("ConsolidadoStock_GridTitle", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_SelectProducto {
            get {
                return ResourceManager.GetString("ConsolidadoStock_SelectProducto", resourceCulture);
            }
        }
        
        public static string ConsolidadoStock_Title {
            get {
                return ResourceManager.GetString("ConsolidadoStock_Title", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnCostoActual {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnCostoActual", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnCostoVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnCostoVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnEsSaldoHoy {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnEsSaldoHoy", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnFechaInicioVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnFechaInicioVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnFechaUltimaVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnFechaUltimaVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnMoneda {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnMoneda", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnPrecioVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnPrecioVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnSaldoVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnSaldoVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotal {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotal", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotalAuditoria {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotalAuditoria", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotalDisponible {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotalDisponible", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotalSum {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotalSum", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotalTransito {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotalTransito", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnStockTotalVenta {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnStockTotalVenta", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalCostoSum {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalCostoSum", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalCostoSum_Tooltip {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalCostoSum_Tooltip", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncDepo {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncDepo", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncDepo_Tooltip {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncDepo_Tooltip", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncSum {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncSum", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncSum_Tooltip {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncSum_Tooltip", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncTran {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncTran", resourceCulture);
            }
        }
        
        public static string ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncTran_Tooltip {
            get {
                return ResourceManager.GetString("ConsolidadoStockAFecha_ColumnTotalPrecioIvaIncTran_Tooltip", resourceCulture);
            }
        }
        
        public static string ConsultaAnulaciones_Title {
            get {
                return ResourceManager.GetString("ConsultaAnulaciones_Title", resourceCulture);
            }
        }
        
        public static string ConsultaArts_SearchCode {
            get {
                return ResourceManager.GetString("ConsultaArts_SearchCode", resourceCulture);
            }
        }
        
        public static string ConsultaFacturas_FacturaNoExiste {
            get {
                return ResourceManager.GetString("ConsultaFacturas_FacturaNoExiste", resourceCulture);
            }
        }
        
        public static string ConsultaGeneralStock_ColumnDispTeorica_Tooltip {
            get {
                return ResourceManager.GetString("ConsultaGeneralStock_ColumnDispTeorica_Tooltip", resourceCulture);
            }
        }
        
        public static string ConsultaGeneralStock_PrintReporte {
            get {
                return ResourceManager.GetString("ConsultaGeneralStock_PrintReporte", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_AbrirDepo {
            get {
                return ResourceManager.GetString("ConsultaGralStock_AbrirDepo", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_AgruparStockPorProducto {
            get {
                return ResourceManager.GetString("ConsultaGralStock_AgruparStockPorProducto", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_BtnConsultar {
            get {
                return ResourceManager.GetString("ConsultaGralStock_BtnConsultar", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_ChkMostrarEnTransito {
            get {
                return ResourceManager.GetString("ConsultaGralStock_ChkMostrarEnTransito", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_FechaStock {
            get {
                return ResourceManager.GetString("ConsultaGralStock_FechaStock", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_FechaVenta_Desde {
            get {
                return ResourceManager.GetString("ConsultaGralStock_FechaVenta_Desde", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_FechaVenta_Hasta {
            get {
                return ResourceManager.GetString("ConsultaGralStock_FechaVenta_Hasta", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_MostrarConStock {
            get {
                return ResourceManager.GetString("ConsultaGralStock_MostrarConStock", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_MostrarCosto {
            get {
                return ResourceManager.GetString("ConsultaGralStock_MostrarCosto", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_MostrarPrecio {
            get {
                return ResourceManager.GetString("ConsultaGralStock_MostrarPrecio", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_SetFechaStock {
            get {
                return ResourceManager.GetString("ConsultaGralStock_SetFechaStock", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_ShowHistorico {
            get {
                return ResourceManager.GetString("ConsultaGralStock_ShowHistorico", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_ShowVenta {
            get {
                return ResourceManager.GetString("ConsultaGralStock_ShowVenta", resourceCulture);
            }
        }
        
        public static string ConsultaGralStock_Title {
            get {
                return ResourceManager.GetString("ConsultaGralStock_Title", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_bGenerateDocsDevIVA {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_bGenerateDocsDevIVA", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ColFormaPago {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ColFormaPago", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ColTipoCliente {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ColTipoCliente", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ColVenta {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ColVenta", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ColVentaML {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ColVentaML", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_GroupByDate {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_GroupByDate", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_IncludeVales {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_IncludeVales", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_Msg_TarjetaCreditoIvaPromoNoDevuelto {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_Msg_TarjetaCreditoIvaPromoNoDevuelto", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_NroDocumento {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_NroDocumento", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ShowTCDetail {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ShowTCDetail", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_TarjetaCreditoIvaPromoDevuelto {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_TarjetaCreditoIvaPromoDevuelto", resourceCulture);
            }
        }
        
        public static string ConsultaMedioPago_ViewDocumentDevIVAPromo {
            get {
                return ResourceManager.GetString("ConsultaMedioPago_ViewDocumentDevIVAPromo", resourceCulture);
            }
        }
        
        public static string ConsultaMediosPago_BancoCheque {
            get {
                return ResourceManager.GetString("ConsultaMediosPago_BancoCheque", resourceCulture);
            }
        }
        
        public static string ConsultaMediosPago_TarjetaAutorizacionExterna {
            get {
                return ResourceManager.GetString("ConsultaMediosPago_TarjetaAutorizacionExterna", resourceCulture);
            }
        }
        
        public static string ConsultaMediosPago_Title {
            get {
                return ResourceManager.GetString("ConsultaMediosPago_Title", resourceCulture);
            }
        }
        
        public static string ConsultaMediosPago_TitularCheque {
            get {
                return ResourceManager.GetString("ConsultaMediosPago_TitularCheque", resourceCulture);
            }
        }
        
        public static string ConsultaMediosPago_VencimientoCheque {
            get {
                return ResourceManager.GetString("ConsultaMediosPago_VencimientoCheque", resourceCulture);
            }
        }
        
        public static string ConsultaReimpresiones_Title {
            get {
                return ResourceManager.GetString("ConsultaReimpresiones_Title", resourceCulture);
            }
        }
        
        public static string ConsultaSerieLote_Title {
            get {
                return ResourceManager.GetString("ConsultaSerieLote_Title", resourceCulture);
            }
        }
        
        public static string ConsultaSQLBoard_CreadaUsuario {
            get {
                return ResourceManager.GetString("ConsultaSQLBoard_CreadaUsuario", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_Add_DateGroup_Field {
            get {
                return ResourceManager.GetString("ConsultasSQL_Add_DateGroup_Field", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_BtnExecute {
            get {
                return ResourceManager.GetString("ConsultasSQL_BtnExecute", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ConsultaYParametrosGroup {
            get {
                return ResourceManager.GetString("ConsultasSQL_ConsultaYParametrosGroup", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_EsPublica {
            get {
                return ResourceManager.GetString("ConsultasSQL_EsPublica", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ExecuteError {
            get {
                return ResourceManager.GetString("ConsultasSQL_ExecuteError", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_FieldSettingsTabHeader {
            get {
                return ResourceManager.GetString("ConsultasSQL_FieldSettingsTabHeader", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_FieldSummarySettings {
            get {
                return ResourceManager.GetString("ConsultasSQL_FieldSummarySettings", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_HacerPrivada {
            get {
                return ResourceManager.GetString("ConsultasSQL_HacerPrivada", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_HacerPublica {
            get {
                return ResourceManager.GetString("ConsultasSQL_HacerPublica", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_Hide_Chart {
            get {
                return ResourceManager.GetString("ConsultasSQL_Hide_Chart", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_NewView {
            get {
                return ResourceManager.GetString("ConsultasSQL_NewView", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_NewVistaTitle {
            get {
                return ResourceManager.GetString("ConsultasSQL_NewVistaTitle", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ParametrosGroup {
            get {
                return ResourceManager.GetString("ConsultasSQL_ParametrosGroup", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ParametrosGroup_SeleccionarConsulta {
            get {
                return ResourceManager.GetString("ConsultasSQL_ParametrosGroup_SeleccionarConsulta", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_RemoveView {
            get {
                return ResourceManager.GetString("ConsultasSQL_RemoveView", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_SaveView {
            get {
                return ResourceManager.GetString("ConsultasSQL_SaveView", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_Show_Chart {
            get {
                return ResourceManager.GetString("ConsultasSQL_Show_Chart", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_Title {
            get {
                return ResourceManager.GetString("ConsultasSQL_Title", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_TopValuesHeader {
            get {
                return ResourceManager.GetString("ConsultasSQL_TopValuesHeader", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ValidationErrors {
            get {
                return ResourceManager.GetString("ConsultasSQL_ValidationErrors", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ViewName {
            get {
                return ResourceManager.GetString("ConsultasSQL_ViewName", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ViewNameAlreadyExists {
            get {
                return ResourceManager.GetString("ConsultasSQL_ViewNameAlreadyExists", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ViewNameEmpty {
            get {
                return ResourceManager.GetString("ConsultasSQL_ViewNameEmpty", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ViewOptions {
            get {
                return ResourceManager.GetString("ConsultasSQL_ViewOptions", resourceCulture);
            }
        }
        
        public static string ConsultasSQL_ViewOptionsTabHeader {
            get {
                return ResourceManager.GetString("ConsultasSQL_ViewOptionsTabHeader", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_Buscar {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_Buscar", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_EsInterno {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_EsInterno", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_ImgNewToolTip {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_ImgNewToolTip", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_TabResumen {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_TabResumen", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_Title {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_Title", resourceCulture);
            }
        }
        
        public static string ConsultasSQLBoard_VerMas {
            get {
                return ResourceManager.GetString("ConsultasSQLBoard_VerMas", resourceCulture);
            }
        }
        
        public static string ControlDescuentos_Dto {
            get {
                return ResourceManager.GetString("ControlDescuentos_Dto", resourceCulture);
            }
        }
        
        public static string ControlDescuentos_DtoAbsBanco {
            get {
                return ResourceManager.GetString("ControlDescuentos_DtoAbsBanco", resourceCulture);
            }
        }
        
        public static string ControlDescuentos_DtoAbsEmpresa {
            get {
                return ResourceManager.GetString("ControlDescuentos_DtoAbsEmpresa", resourceCulture);
            }
        }
        
        public static string ControlDescuentos_InteresCliente {
            get {
                return ResourceManager.GetString("ControlDescuentos_InteresCliente", resourceCulture);
            }
        }
        
        public static string ControlDescuentos_InteresEmpresa {
            get {
                return ResourceManager.GetString("ControlDescuentos_InteresEmpresa", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Anular {
            get {
                return ResourceManager.GetString("ControlFormularios_Anular", resourceCulture);
            }
        }
        
        public static string ControlFormularios_ErrorNumero {
            get {
                return ResourceManager.GetString("ControlFormularios_ErrorNumero", resourceCulture);
            }
        }
        
        public static string ControlFormularios_ErrorNumeroInvalido {
            get {
                return ResourceManager.GetString("ControlFormularios_ErrorNumeroInvalido", resourceCulture);
            }
        }
        
        public static string ControlFormularios_NoHayFaltantes {
            get {
                return ResourceManager.GetString("ControlFormularios_NoHayFaltantes", resourceCulture);
            }
        }
        
        public static string ControlFormularios_NumeroPreImpresoDesde {
            get {
                return ResourceManager.GetString("ControlFormularios_NumeroPreImpresoDesde", resourceCulture);
            }
        }
        
        public static string ControlFormularios_NumeroPreImpresoHasta {
            get {
                return ResourceManager.GetString("ControlFormularios_NumeroPreImpresoHasta", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Remove_NotAnulacionSelected {
            get {
                return ResourceManager.GetString("ControlFormularios_Remove_NotAnulacionSelected", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Remove_NotSelected {
            get {
                return ResourceManager.GetString("ControlFormularios_Remove_NotSelected", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Renumerar {
            get {
                return ResourceManager.GetString("ControlFormularios_Renumerar", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Renumerar_DeleteAnulacionesConfirmacion {
            get {
                return ResourceManager.GetString("ControlFormularios_Renumerar_DeleteAnulacionesConfirmacion", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Renumerar_FaltantesSelected {
            get {
                return ResourceManager.GetString("ControlFormularios_Renumerar_FaltantesSelected", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Renumerar_NotSelected {
            get {
                return ResourceManager.GetString("ControlFormularios_Renumerar_NotSelected", resourceCulture);
            }
        }
        
        public static string ControlFormularios_RenumerarDesc {
            get {
                return ResourceManager.GetString("ControlFormularios_RenumerarDesc", resourceCulture);
            }
        }
        
        public static string ControlFormularios_ShowFormsFaltantes {
            get {
                return ResourceManager.GetString("ControlFormularios_ShowFormsFaltantes", resourceCulture);
            }
        }
        
        public static string ControlFormularios_ShowFormsFaltantes_ControlByFormulario {
            get {
                return ResourceManager.GetString("ControlFormularios_ShowFormsFaltantes_ControlByFormulario", resourceCulture);
            }
        }
        
        public static string ControlFormularios_TipAnulaciones {
            get {
                return ResourceManager.GetString("ControlFormularios_TipAnulaciones", resourceCulture);
            }
        }
        
        public static string ControlFormularios_TipFaltantes {
            get {
                return ResourceManager.GetString("ControlFormularios_TipFaltantes", resourceCulture);
            }
        }
        
        public static string AperturaDePacks_SKUNotPack {
            get {
                return ResourceManager.GetString("AperturaDePacks_SKUNotPack", resourceCulture);
            }
        }
        
        public static string AperturaDePacks_StockInsuficiente {
            get {
                return ResourceManager.GetString("AperturaDePacks_StockInsuficiente", resourceCulture);
            }
        }
        
        public static string ArchivosDeDatos {
            get {
                return ResourceManager.GetString("ArchivosDeDatos", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_EntregaCajaTitulo {
            get {
                return ResourceManager.GetString("ArqueoSelection_EntregaCajaTitulo", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsiento_ImporteMaximo {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsiento_ImporteMaximo", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_ArchivoLog {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_ArchivoLog", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_ArchivoLog_Tip {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_ArchivoLog_Tip", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_DirectorioSalida {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_DirectorioSalida", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_DirectorioSalida_Tip {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_DirectorioSalida_Tip", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_FieldSeparator {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_FieldSeparator", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_IncluirFilaRotulos {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_IncluirFilaRotulos", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_PasarAContabilidad {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_PasarAContabilidad", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_PasarAContabilidad_Tip {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_PasarAContabilidad_Tip", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_GenAsientos_PopupFields_Title {
            get {
                return ResourceManager.GetString("ArqueoSelection_GenAsientos_PopupFields_Title", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_ModificarValoresMedioPago {
            get {
                return ResourceManager.GetString("ArqueoSelection_ModificarValoresMedioPago", resourceCulture);
            }
        }
        
        public static string ArqueoSelection_Tittle {
            get {
                return ResourceManager.GetString("ArqueoSelection_Tittle", resourceCulture);
            }
        }
        
        public static string ArticulosDuplicados {
            get {
                return ResourceManager.GetString("ArticulosDuplicados", resourceCulture);
            }
        }
        
        public static string AutorizacionSeleccion_SinPermisosParaAuditar {
            get {
                return ResourceManager.GetString("AutorizacionSeleccion_SinPermisosParaAuditar", resourceCulture);
            }
        }
        
        public static string AutorizacionWindow_Accion {
            get {
                return ResourceManager.GetString("AutorizacionWindow_Accion", resourceCulture);
            }
        }
        
        public static string AutorizacionWindow_Denegado {
            get {
                return ResourceManager.GetString("AutorizacionWindow_Denegado", resourceCulture);
            }
        }
        
        public static string Boolean_False {
            get {
                return ResourceManager.GetString("Boolean_False", resourceCulture);
            }
        }
        
        public static string Boolean_True {
            get {
                return ResourceManager.GetString("Boolean_True", resourceCulture);
            }
        }
        
        public static string ChequeRecibidoSelection_Title {
            get {
                return ResourceManager.GetString("ChequeRecibidoSelection_Title", resourceCulture);
            }
        }
        
        public static string ChequesEmitidosSelection_AutorizacionReimpresion {
            get {
                return ResourceManager.GetString("ChequesEmitidosSelection_AutorizacionReimpresion", resourceCulture);
            }
        }
        
        public static string ChequesEmitidosSelection_ChequeNoImpreso {
            get {
                return ResourceManager.GetString("ChequesEmitidosSelection_ChequeNoImpreso", resourceCulture);
            }
        }
        
        public static string ChequesEmitidosSelection_ReimpresionDenegada {
            get {
                return ResourceManager.GetString("ChequesEmitidosSelection_ReimpresionDenegada", resourceCulture);
            }
        }
        
        public static string ChequesEmitidosSelection_Title {
            get {
                return ResourceManager.GetString("ChequesEmitidosSelection_Title", resourceCulture);
            }
        }
        
        public static string ChkRecibirPromociones {
            get {
                return ResourceManager.GetString("ChkRecibirPromociones", resourceCulture);
            }
        }
        
        public static string Cliente_ConfirmarMismoRegistroImpositivo {
            get {
                return ResourceManager.GetString("Cliente_ConfirmarMismoRegistroImpositivo", resourceCulture);
            }
        }
        
        public static string Cliente_LlamarCada {
            get {
                return ResourceManager.GetString("Cliente_LlamarCada", resourceCulture);
            }
        }
        
        public static string ClienteFinalRetail_CuponYaEnviado {
            get {
                return ResourceManager.GetString("ClienteFinalRetail_CuponYaEnviado", resourceCulture);
            }
        }
        
        public static string ClienteRetail {
            get {
                return ResourceManager.GetString("ClienteRetail", resourceCulture);
            }
        }
        
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        public static string EmpresaCliente {
            get {
                return ResourceManager.GetString("EmpresaCliente", resourceCulture);
            }
        }
        
        public static string FacturaSelection_ModificarNumRegImpositivo {
            get {
                return ResourceManager.GetString("FacturaSelection_ModificarNumRegImpositivo", resourceCulture);
            }
        }
        
        public static string FacturaSelection_Observaciones {
            get {
                return ResourceManager.GetString("FacturaSelection_Observaciones", resourceCulture);
            }
        }
        
        public static string FacturaSelection_RazonSocial {
            get {
                return ResourceManager.GetString("FacturaSelection_RazonSocial", resourceCulture);
            }
        }
        
        public static string FacturaSelection_RUTFactura {
            get {
                return ResourceManager.GetString("FacturaSelection_RUTFactura", resourceCulture);
            }
        }
        
        public static string FechaDesde {
            get {
                return ResourceManager.GetString("FechaDesde", resourceCulture);
            }
        }
        
        public static string FechaHasta {
            get {
                return ResourceManager.GetString("FechaHasta", resourceCulture);
            }
        }
        
        public static string FidelizacionCliente_Autorizacion {
            get {
                return ResourceManager.GetString("FidelizacionCliente_Autorizacion", resourceCulture);
            }
        }
        
        public static string FidelizacionCliente_AutorizacionDenied {
            get {
                return ResourceManager.GetString("FidelizacionCliente_AutorizacionDenied", resourceCulture);
            }
        }
        
        public static string FidelizacionClientes_EditPuntos {
            get {
                return ResourceManager.GetString("FidelizacionClientes_EditPuntos", resourceCulture);
            }
        }
        
        public static string FidelizacionClientes_NumeroDuplicado {
            get {
                return ResourceManager.GetString("FidelizacionClientes_NumeroDuplicado", resourceCulture);
            }
        }
        
        public static string Fidelizaciones {
            get {
                return ResourceManager.GetString("Fidelizaciones", resourceCulture);
            }
        }
        
        public static string Grid_ColumnMenu_HideTotalSummaryPanel {
            get {
                return ResourceManager.GetString("Grid_ColumnMenu_HideTotalSummaryPanel", resourceCulture);
            }
        }
        
        public static string Grid_ColumnMenu_ShowTotalSummaryPanel {
            get {
                return ResourceManager.GetString("Grid_ColumnMenu_ShowTotalSummaryPanel", resourceCulture);
            }
        }
        
        public static string GridControl_AddUnbountColumn_ColumnDataTypeLabel {
            get {
                return ResourceManager.GetString("GridControl_AddUnbountColumn_ColumnDataTypeLabel", resourceCulture);
            }
        }
        
        public static string GridControl_AddUnbountColumn_ColumnHeader {
            get {
                return ResourceManager.GetString("GridControl_AddUnbountColumn_ColumnHeader", resourceCulture);
            }
        }
        
        public static string GridControl_AddUnbountColumn_ColumnHeaderLabel {
            get {
                return ResourceManager.GetString("GridControl_AddUnbountColumn_ColumnHeaderLabel", resourceCulture);
            }
        }
        
        public static string GridControl_AddUnbountColumn_Title {
            get {
                return ResourceManager.GetString("GridControl_AddUnbountColumn_Title", resourceCulture);
            }
        }
        
        public static string GridControl_ExportCSV_IncludeHeaders {
            get {
                return ResourceManager.GetString("GridControl_ExportCSV_IncludeHeaders", resourceCulture);
            }
        }
        
        public static string GridControl_ExportCSV_NumberDecimalSeparator_Label {
            get {
                return ResourceManager.GetString("GridControl_ExportCSV_NumberDecimalSeparator_Label", resourceCulture);
            }
        }
        
        public static string GridControl_ExportCSV_QuoteStrings {
            get {
                return ResourceManager.GetString("GridControl_ExportCSV_QuoteStrings", resourceCulture);
            }
        }
        
        public static string GridControl_ExportCSV_Separator_Label {
            get {
                return ResourceManager.GetString("GridControl_ExportCSV_Separator_Label", resourceCulture);
            }
        }
        
        public static string GridControl_ExportCSV_Separator_Title {
            get {
                return ResourceManager.GetString("GridControl_ExportCSV_Separator_Title", resourceCulture);
            }
        }
        
        public static string GridControl_ExportGridToExcel_CSVButtonLabel {
            get {
                return ResourceManager.GetString("GridControl_ExportGridToExcel_CSVButtonLabel", resourceCulture);
            }
        }
        
        public static string GridControl_ExportGridToExcel_Excel07ButtonLabel {
            get {
                return ResourceManager.GetString("GridControl_ExportGridToExcel_Excel07ButtonLabel", resourceCulture);
            }
        }
        
        public static string GridControl_ExportGridToExcel_TipoFormatoLabel {
            get {
                return ResourceManager.GetString("GridControl_ExportGridToExcel_TipoFormatoLabel", resourceCulture);
            }
        }
        
        public static string GridControl_Preview_Apaisado {
            get {
                return ResourceManager.GetString("GridControl_Preview_Apaisado", resourceCulture);
            }
        }
        
        public static string GridControl_Preview_Retrato {
            get {
                return ResourceManager.GetString("GridControl_Preview_Retrato", resourceCulture);
            }
        }
        
        public static string GridControl_PrintGridPreview_Title {
            get {
                return ResourceManager.GetString("GridControl_PrintGridPreview_Title", resourceCulture);
            }
        }
        
        public static string ImportData_ImportFormat_Label {
            get {
                return ResourceManager.GetString("ImportData_ImportFormat_Label", resourceCulture);
            }
        }
        
        public static string ImportData_ImportFormat_Title {
            get {
                return ResourceManager.GetString("ImportData_ImportFormat_Title", resourceCulture);
            }
        }
        
        public static string ImportFile_DataImportFormatNotSelected {
            get {
                return ResourceManager.GetString("ImportFile_DataImportFormatNotSelected", resourceCulture);
            }
        }
        
        public static string ImportFile_NoFormatsDefinedOfType {
            get {
                return ResourceManager.GetString("ImportFile_NoFormatsDefinedOfType", resourceCulture);
            }
        }
        
        public static string ImportRemitos_ImportedSuccessfully {
            get {
                return ResourceManager.GetString("ImportRemitos_ImportedSuccessfully", resourceCulture);
            }
        }
        
        public static string ImportRemitos_NoDataToImport {
            get {
                return ResourceManager.GetString("ImportRemitos_NoDataToImport", resourceCulture);
            }
        }
        
        public static string ImportRemitos_TipoDocumentoNotSelected {
            get {
                return ResourceManager.GetString("ImportRemitos_TipoDocumentoNotSelected", resourceCulture);
            }
        }
        
        public static string ImportSKU_SelectArt {
            get {
                return ResourceManager.GetString("ImportSKU_SelectArt", resourceCulture);
            }
        }
        
        public static string ImpresionEtiquetas_ErrorCantidad {
            get {
                return ResourceManager.GetString("ImpresionEtiquetas_ErrorCantidad", resourceCulture);
            }
        }
        
        public static string ImpresionEtiquetas_ErrorIncluirEtiquetas {
            get {
                return ResourceManager.GetString("ImpresionEtiquetas_ErrorIncluirEtiquetas", resourceCulture);
            }
        }
        
        public static string ImpresionEtiquetas_SeleccionarListaPrecios {
            get {
                return ResourceManager.GetString("ImpresionEtiquetas_SeleccionarListaPrecios", resourceCulture);
            }
        }
        
        public static string NumeroDocIdentidad {
            get {
                return ResourceManager.GetString("NumeroDocIdentidad", resourceCulture);
            }
        }
        
        public static string NumeroRegistroImpositivo {
            get {
                return ResourceManager.GetString("NumeroRegistroImpositivo", resourceCulture);
            }
        }
        
        public static string RemitosLayoutSelection_Title {
            get {
                return ResourceManager.GetString("RemitosLayoutSelection_Title", resourceCulture);
            }
        }
        
        public static string ReporteLayoutSelection_Title {
            get {
                return ResourceManager.GetString("ReporteLayoutSelection_Title", resourceCulture);
            }
        }
        
        public static string ReportHelper_CantCopias {
            get {
                return ResourceManager.GetString("ReportHelper_CantCopias", resourceCulture);
            }
        }
        
        public static string ReportHelper_EtiquetasFila {
            get {
                return ResourceManager.GetString("ReportHelper_EtiquetasFila", resourceCulture);
            }
        }
        
        public static string ReportHelper_Impresora {
            get {
                return ResourceManager.GetString("ReportHelper_Impresora", resourceCulture);
            }
        }
        
        public static string ReportHelper_MostrarPreview {
            get {
                return ResourceManager.GetString("ReportHelper_MostrarPreview", resourceCulture);
            }
        }
        
        public static string ReportHelper_Reporte {
            get {
                return ResourceManager.GetString("ReportHelper_Reporte", resourceCulture);
            }
        }
        
        public static string SaldoCaja_SaldoAnterior {
            get {
                return ResourceManager.GetString("SaldoCaja_SaldoAnterior", resourceCulture);
            }
        }
        
        public static string ServirPedidosPorProducto_Validate_CantidadMayorAOriginal {
            get {
                return ResourceManager.GetString("ServirPedidosPorProducto_Validate_CantidadMayorAOriginal", resourceCulture);
            }
        }
        
        public static string SKUEmpresaUbicacion_SinStock {
            get {
                return ResourceManager.GetString("SKUEmpresaUbicacion_SinStock", resourceCulture);
            }
        }
        
        public static string StockActualMenosReservado {
            get {
                return ResourceManager.GetString("StockActualMenosReservado", resourceCulture);
            }
        }
        
        public static string SucursalCreacion {
            get {
                return ResourceManager.GetString("SucursalCreacion", resourceCulture);
            }
        }
        
        public static string TarjetaFidelizacion {
            get {
                return ResourceManager.GetString("TarjetaFidelizacion", resourceCulture);
            }
        }
        
        public static string Telefono {
            get {
                return ResourceManager.GetString("Telefono", resourceCulture);
            }
        }
        
        public static string TipoDocIdentidad {
            get {
                return ResourceManager.GetString("TipoDocIdentidad", resourceCulture);
            }
        }
        
        public static string TipoFiltroPedido_Enviados {
            get {
                return ResourceManager.GetString("TipoFiltroPedido_Enviados", resourceCulture);
            }
        }
        
        public static string TipoFiltroPedido_Recibidos {
            get {
                return ResourceManager.GetString("TipoFiltroPedido_Recibidos", resourceCulture);
            }
        }
        
        public static string TipoSexo {
            get {
                return ResourceManager.GetString("TipoSexo", resourceCulture);
            }
        }
        
        public static string Validation_EmptyField {
            get {
                return ResourceManager.GetString("Validation_EmptyField", resourceCulture);
            }
        }
        
        public static string VendedorSelection_Vendedor {
            get {
                return ResourceManager.GetString("VendedorSelection_Vendedor", resourceCulture);
            }
        }
        
        public static string ViewDocument {
            get {
                return ResourceManager.GetString("ViewDocument", resourceCulture);
            }
        }
        
        public static string VistaTablas {
            get {
                return ResourceManager.GetString("VistaTablas", resourceCulture);
            }
        }
        
        public static string VistaTarjetas {
            get {
                return ResourceManager.GetString("VistaTarjetas", resourceCulture);
            }
        }
    }
}
