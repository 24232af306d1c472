namespace MileLio.Commons.UI.Properties {
    public partial class Labels {

        public static string ControlFormularios_TipFaltantesMaxHueco {
            get {
                return ResourceManager.GetString("ControlFormularios_TipFaltantesMaxHueco", resourceCulture);
            }
        }
        
        public static string ControlFormularios_Title {
            get {
                return ResourceManager.GetString("ControlFormularios_Title", resourceCulture);
            }
        }
        
        public static string ControlFormulariosAnulacionPopup_RefAperturaCaja {
            get {
                return ResourceManager.GetString("ControlFormulariosAnulacionPopup_RefAperturaCaja", resourceCulture);
            }
        }
        
        public static string ControlFormulariosAnulacionPopup_Title {
            get {
                return ResourceManager.GetString("ControlFormulariosAnulacionPopup_Title", resourceCulture);
            }
        }
        
        public static string ControlFormulariosAnulacionPopup_WrongSucursal {
            get {
                return ResourceManager.GetString("ControlFormulariosAnulacionPopup_WrongSucursal", resourceCulture);
            }
        }
        
        public static string ControlFormulariosAnulacionPopup_WrongType {
            get {
                return ResourceManager.GetString("ControlFormulariosAnulacionPopup_WrongType", resourceCulture);
            }
        }

        public static string ControlFormulariosRenumeracion_ChangeSerie {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_ChangeSerie", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Sumar {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Sumar", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Sumar_TextField {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Sumar_TextField", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Sumar_TextField_Tip {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Sumar_TextField_Tip", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Tip1 {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Tip1", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Tip2 {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Tip2", resourceCulture);
            }
        }
        
        public static string ControlFormulariosRenumeracion_Title {
            get {
                return ResourceManager.GetString("ControlFormulariosRenumeracion_Title", resourceCulture);
            }
        }
        
        public static string ConultaArts_ShowSKUsSinStockButton {
            get {
                return ResourceManager.GetString("ConultaArts_ShowSKUsSinStockButton", resourceCulture);
            }
        }
        
        public static string ConultaArts_ShowSKUsSinStockButton_desc {
            get {
                return ResourceManager.GetString("ConultaArts_ShowSKUsSinStockButton_desc", resourceCulture);
            }
        }
        
        public static string CreateCopy_ItemName {
            get {
                return ResourceManager.GetString("CreateCopy_ItemName", resourceCulture);
            }
        }
        
        public static string CRMLlamados_Accion {
            get {
                return ResourceManager.GetString("CRMLlamados_Accion", resourceCulture);
            }
        }
        
        public static string CRMLlamados_ConfirmacionEventoCreado {
            get {
                return ResourceManager.GetString("CRMLlamados_ConfirmacionEventoCreado", resourceCulture);
            }
        }
        
        public static string CRMLlamados_Descartar {
            get {
                return ResourceManager.GetString("CRMLlamados_Descartar", resourceCulture);
            }
        }
        
        public static string CRMLlamados_DetalleUltimoEvento {
            get {
                return ResourceManager.GetString("CRMLlamados_DetalleUltimoEvento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_EditarCliente {
            get {
                return ResourceManager.GetString("CRMLlamados_EditarCliente", resourceCulture);
            }
        }
        
        public static string CRMLlamados_Evento {
            get {
                return ResourceManager.GetString("CRMLlamados_Evento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_Facturar {
            get {
                return ResourceManager.GetString("CRMLlamados_Facturar", resourceCulture);
            }
        }
        
        public static string CRMLlamados_FechaEvento {
            get {
                return ResourceManager.GetString("CRMLlamados_FechaEvento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_FrecuenciaLlamada {
            get {
                return ResourceManager.GetString("CRMLlamados_FrecuenciaLlamada", resourceCulture);
            }
        }
        
        public static string CRMLlamados_MsgDescartar {
            get {
                return ResourceManager.GetString("CRMLlamados_MsgDescartar", resourceCulture);
            }
        }
        
        public static string CRMLlamados_MsgNoCompro {
            get {
                return ResourceManager.GetString("CRMLlamados_MsgNoCompro", resourceCulture);
            }
        }
        
        public static string CRMLlamados_NoCompro {
            get {
                return ResourceManager.GetString("CRMLlamados_NoCompro", resourceCulture);
            }
        }
        
        public static string CRMLlamados_NuevaFactura {
            get {
                return ResourceManager.GetString("CRMLlamados_NuevaFactura", resourceCulture);
            }
        }
        
        public static string CRMLlamados_NuevoEvento {
            get {
                return ResourceManager.GetString("CRMLlamados_NuevoEvento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_ObservacionesCliente {
            get {
                return ResourceManager.GetString("CRMLlamados_ObservacionesCliente", resourceCulture);
            }
        }
        
        public static string CRMLlamados_OpcionesFacturacion {
            get {
                return ResourceManager.GetString("CRMLlamados_OpcionesFacturacion", resourceCulture);
            }
        }
        
        public static string CRMLlamados_ReplicarFactura {
            get {
                return ResourceManager.GetString("CRMLlamados_ReplicarFactura", resourceCulture);
            }
        }
        
        public static string CRMLlamados_TipoEvento {
            get {
                return ResourceManager.GetString("CRMLlamados_TipoEvento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_TItle {
            get {
                return ResourceManager.GetString("CRMLlamados_TItle", resourceCulture);
            }
        }
        
        public static string CRMLlamados_UltimaAccion {
            get {
                return ResourceManager.GetString("CRMLlamados_UltimaAccion", resourceCulture);
            }
        }
        
        public static string CRMLlamados_UltimaFactura {
            get {
                return ResourceManager.GetString("CRMLlamados_UltimaFactura", resourceCulture);
            }
        }
        
        public static string CRMLlamados_UltimoEvento {
            get {
                return ResourceManager.GetString("CRMLlamados_UltimoEvento", resourceCulture);
            }
        }
        
        public static string CRMLlamados_VolverLlamar {
            get {
                return ResourceManager.GetString("CRMLlamados_VolverLlamar", resourceCulture);
            }
        }
        
        public static string CRMLlamadosEditarCliente {
            get {
                return ResourceManager.GetString("CRMLlamadosEditarCliente", resourceCulture);
            }
        }
        
        public static string DataImport_CodigosNotFound_Cancel {
            get {
                return ResourceManager.GetString("DataImport_CodigosNotFound_Cancel", resourceCulture);
            }
        }
        
        public static string DataImport_InvalidFile {
            get {
                return ResourceManager.GetString("DataImport_InvalidFile", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_AddDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_AddDireccion", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_EditDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_EditDireccion", resourceCulture);
            }
        }
        
        public static string DatosEmpresaEdit_RemoveDireccion {
            get {
                return ResourceManager.GetString("DatosEmpresaEdit_RemoveDireccion", resourceCulture);
            }
        }
        
        public static string DebeIngresarAlgunArticulo {
            get {
                return ResourceManager.GetString("DebeIngresarAlgunArticulo", resourceCulture);
            }
        }
        
        public static string DebeIngresarCantidad {
            get {
                return ResourceManager.GetString("DebeIngresarCantidad", resourceCulture);
            }
        }
        
        public static string DebeIngresarCantidadContada {
            get {
                return ResourceManager.GetString("DebeIngresarCantidadContada", resourceCulture);
            }
        }
        
        public static string DeshabilitarPromocion_Title {
            get {
                return ResourceManager.GetString("DeshabilitarPromocion_Title", resourceCulture);
            }
        }
        
        public static string DevolucionIVAPromosFinancieras_IVADevuelto {
            get {
                return ResourceManager.GetString("DevolucionIVAPromosFinancieras_IVADevuelto", resourceCulture);
            }
        }
        
        public static string DevolucionIVAPromosFinancieras_MostrarTransaccionesYaDescontadas {
            get {
                return ResourceManager.GetString("DevolucionIVAPromosFinancieras_MostrarTransaccionesYaDescontadas", resourceCulture);
            }
        }
        
        public static string DevolucionIVAPromosFinancieras_TarjetaCreditoIvaPromoDevuelto {
            get {
                return ResourceManager.GetString("DevolucionIVAPromosFinancieras_TarjetaCreditoIvaPromoDevuelto", resourceCulture);
            }
        }
        
        public static string DevolucionIVAPromosFinancieras_Title {
            get {
                return ResourceManager.GetString("DevolucionIVAPromosFinancieras_Title", resourceCulture);
            }
        }
        
        public static string DireccionPopup_Title {
            get {
                return ResourceManager.GetString("DireccionPopup_Title", resourceCulture);
            }
        }
        
        public static string DividirRemito_Tittle {
            get {
                return ResourceManager.GetString("DividirRemito_Tittle", resourceCulture);
            }
        }
        
        public static string EmpleadoDebeSerVendedorMayorista {
            get {
                return ResourceManager.GetString("EmpleadoDebeSerVendedorMayorista", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_AsignarUsuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_AsignarUsuario", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Contacto {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Contacto", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Datos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Datos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_DatosUsuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_DatosUsuario", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_DocumentosPermitidos {
            get {
                return ResourceManager.GetString("EmpleadoEdit_DocumentosPermitidos", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_EsVendedorMayorista {
            get {
                return ResourceManager.GetString("EmpleadoEdit_EsVendedorMayorista", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Foto {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Foto", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Limites {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Limites", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_PasswordVerify {
            get {
                return ResourceManager.GetString("EmpleadoEdit_PasswordVerify", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_PasswordVerifyError {
            get {
                return ResourceManager.GetString("EmpleadoEdit_PasswordVerifyError", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuario_EmptyMoneda {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuario_EmptyMoneda", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuario_EmptyTipoDoc {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuario_EmptyTipoDoc", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_TipoDocUsuarioAlreadyAdded {
            get {
                return ResourceManager.GetString("EmpleadoEdit_TipoDocUsuarioAlreadyAdded", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Title {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Title", resourceCulture);
            }
        }
        
        public static string EmpleadoEdit_Usuario {
            get {
                return ResourceManager.GetString("EmpleadoEdit_Usuario", resourceCulture);
            }
        }
        
        public static string EmpleadoVarPopup_PuestoFijo {
            get {
                return ResourceManager.GetString("EmpleadoVarPopup_PuestoFijo", resourceCulture);
            }
        }
        
        public static string EmpleadoVarPopup_Title {
            get {
                return ResourceManager.GetString("EmpleadoVarPopup_Title", resourceCulture);
            }
        }
        
        public static string EntitySelection_ValidationErrors {
            get {
                return ResourceManager.GetString("EntitySelection_ValidationErrors", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Area {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Area", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Cliente {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Cliente", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_ClienteMayorista {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_ClienteMayorista", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Empleado {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Empleado", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_FidelizacionCliente {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_FidelizacionCliente", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_ListaPrecio {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_ListaPrecio", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Producto {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Producto", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Proveedor {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Proveedor", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_SKUEmpresa {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_SKUEmpresa", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Sucursal {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Sucursal", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_TalleriaProducto {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_TalleriaProducto", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_TarjetaFidelizacion {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_TarjetaFidelizacion", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_Usuario {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_Usuario", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_CodeNotFound_VendedorMayorista {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_CodeNotFound_VendedorMayorista", resourceCulture);
            }
        }
        
        public static string EntitySelectionEdit_Tooltip {
            get {
                return ResourceManager.GetString("EntitySelectionEdit_Tooltip", resourceCulture);
            }
        }
        
        public static string EntitySelectionWindow_NoneType_Title {
            get {
                return ResourceManager.GetString("EntitySelectionWindow_NoneType_Title", resourceCulture);
            }
        }
        
        public static string EntitySelectionWindow_Title {
            get {
                return ResourceManager.GetString("EntitySelectionWindow_Title", resourceCulture);
            }
        }
        
        public static string EntregaParcial_Autorizacion_BorrarEntregaParcial {
            get {
                return ResourceManager.GetString("EntregaParcial_Autorizacion_BorrarEntregaParcial", resourceCulture);
            }
        }
        
        public static string EntregaParcial_Autorizacion_BorrarEntregaParcialDenegada {
            get {
                return ResourceManager.GetString("EntregaParcial_Autorizacion_BorrarEntregaParcialDenegada", resourceCulture);
            }
        }
        
        public static string EstadoCuentaCliente_Debe {
            get {
                return ResourceManager.GetString("EstadoCuentaCliente_Debe", resourceCulture);
            }
        }
        
        public static string EstadoCuentaCliente_Haber {
            get {
                return ResourceManager.GetString("EstadoCuentaCliente_Haber", resourceCulture);
            }
        }
        
        public static string EstadoCuentaCliente_Saldo {
            get {
                return ResourceManager.GetString("EstadoCuentaCliente_Saldo", resourceCulture);
            }
        }
        
        public static string EstadoCuentaCliente_SeleccionarCliente {
            get {
                return ResourceManager.GetString("EstadoCuentaCliente_SeleccionarCliente", resourceCulture);
            }
        }
        
        public static string EstadoCuentaCliente_Title {
            get {
                return ResourceManager.GetString("EstadoCuentaCliente_Title", resourceCulture);
            }
        }

        public static string EstadoCuentaPuntosCliente_SeleccionarCliente {
            get {
                return ResourceManager.GetString("EstadoCuentaPuntosCliente_SeleccionarCliente", resourceCulture);
            }
        }
        
        public static string EstadoCuentaPuntosCliente_SeleccionarTarjeta {
            get {
                return ResourceManager.GetString("EstadoCuentaPuntosCliente_SeleccionarTarjeta", resourceCulture);
            }
        }
        
        public static string Facturacion_AutorizacionModificarVendedor_Denegada {
            get {
                return ResourceManager.GetString("Facturacion_AutorizacionModificarVendedor_Denegada", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_AddMedioPago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_AddMedioPago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_AddMedioPago1 {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_AddMedioPago1", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_BancoNotSelected {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_BancoNotSelected", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_CancelTarjetaCredito {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_CancelTarjetaCredito", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_Cheque_EmptySerieNumero {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_Cheque_EmptySerieNumero", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_Cheque_EmptyVencimiento {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_Cheque_EmptyVencimiento", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_ClienteNotEnoughtPuntos {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_ClienteNotEnoughtPuntos", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleCheque {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleCheque", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleTarjetaCredito {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleTarjetaCredito", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_DetalleTarjetaFidz {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_DetalleTarjetaFidz", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_MensajeTarjetaFidz {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_MensajeTarjetaFidz", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_MontoML {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_MontoML", resourceCulture);
            }
        }

        public static string Facturacion_Cobranza_SetTotalImpago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_SetTotalImpago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzAlreadyAdded {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzAlreadyAdded", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzNotFound {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzNotFound", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TarjetaFidzNotSelected {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TarjetaFidzNotSelected", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TotalImpago {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TotalImpago", resourceCulture);
            }
        }
        
        public static string Facturacion_Cobranza_TotalPagar {
            get {
                return ResourceManager.GetString("Facturacion_Cobranza_TotalPagar", resourceCulture);
            }
        }

        public static string Facturacion_Cobrar_ErrorLecturaTarjeta {
            get {
                return ResourceManager.GetString("Facturacion_Cobrar_ErrorLecturaTarjeta", resourceCulture);
            }
        }
        
        public static string Facturacion_DeshabilitarPromocion {
            get {
                return ResourceManager.GetString("Facturacion_DeshabilitarPromocion", resourceCulture);
            }
        }
        
        public static string Facturacion_EmpleadoNotEnoughtMoneyLimit {
            get {
                return ResourceManager.GetString("Facturacion_EmpleadoNotEnoughtMoneyLimit", resourceCulture);
            }
        }
        
        public static string Facturacion_EmpleadoNotEnoughtUnitsLimit {
            get {
                return ResourceManager.GetString("Facturacion_EmpleadoNotEnoughtUnitsLimit", resourceCulture);
            }
        }
        
        public static string Facturacion_PagarSinPromocion {
            get {
                return ResourceManager.GetString("Facturacion_PagarSinPromocion", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_AutorizacionExtrenaTC {
            get {
                return ResourceManager.GetString("FacturacionCobranza_AutorizacionExtrenaTC", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_Ultimos4DigitosTC {
            get {
                return ResourceManager.GetString("FacturacionCobranza_Ultimos4DigitosTC", resourceCulture);
            }
        }
        
        public static string FacturacionCobranza_Ultimos4DigitosTC1 {
            get {
                return ResourceManager.GetString("FacturacionCobranza_Ultimos4DigitosTC1", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_DescuentoLibreYPromoFinanciera_Denied {
            get {
                return ResourceManager.GetString("FacturacionCobrar_DescuentoLibreYPromoFinanciera_Denied", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_DescuentoLibreYPromoFinanciera_Reason {
            get {
                return ResourceManager.GetString("FacturacionCobrar_DescuentoLibreYPromoFinanciera_Reason", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_PagoTCManualPopupTitle {
            get {
                return ResourceManager.GetString("FacturacionCobrar_PagoTCManualPopupTitle", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_PromoFinancieraConDescuentoYDescuentoFactura {
            get {
                return ResourceManager.GetString("FacturacionCobrar_PromoFinancieraConDescuentoYDescuentoFactura", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_TCManual {
            get {
                return ResourceManager.GetString("FacturacionCobrar_TCManual", resourceCulture);
            }
        }
        
        public static string FacturacionCobrar_TCManual_VoucherManual {
            get {
                return ResourceManager.GetString("FacturacionCobrar_TCManual_VoucherManual", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_AnularFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_AnularFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_AnularFactura_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_AnularFactura_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_AuditoriaTitle {
            get {
                return ResourceManager.GetString("FacturacionSelection_AuditoriaTitle", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_EditarFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_EditarFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_EditarFactura_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_EditarFactura_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_Facturar {
            get {
                return ResourceManager.GetString("FacturacionSelection_Facturar", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_Facturar_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_Facturar_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturas {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturas", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_ConfirmacionFirmar {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_ConfirmacionFirmar", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_ErrorContinue {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_ErrorContinue", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_NoHayFacturasPendientesDeFirma {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_NoHayFacturasPendientesDeFirma", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_PosActual {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_PosActual", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_RangoFechasInvalido {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_RangoFechasInvalido", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_Result {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_Result", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_FirmarFacturasContingencia_TipoFacturas {
            get {
                return ResourceManager.GetString("FacturacionSelection_FirmarFacturasContingencia_TipoFacturas", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ImprimirTicketCambio {
            get {
                return ResourceManager.GetString("FacturacionSelection_ImprimirTicketCambio", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ImprimirTicketCambio_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_ImprimirTicketCambio_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ImprimirVoucherTC {
            get {
                return ResourceManager.GetString("FacturacionSelection_ImprimirVoucherTC", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ImprimirVoucherTC_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_ImprimirVoucherTC_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_MarcarComoNoImpresa {
            get {
                return ResourceManager.GetString("FacturacionSelection_MarcarComoNoImpresa", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ModificarCobranza {
            get {
                return ResourceManager.GetString("FacturacionSelection_ModificarCobranza", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ModificarCobranza_Title {
            get {
                return ResourceManager.GetString("FacturacionSelection_ModificarCobranza_Title", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ModificarObservaciones {
            get {
                return ResourceManager.GetString("FacturacionSelection_ModificarObservaciones", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_NumerarFacturaFiscal {
            get {
                return ResourceManager.GetString("FacturacionSelection_NumerarFacturaFiscal", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_NumerarFacturaFiscal_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_NumerarFacturaFiscal_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ObtenerEtiquetas {
            get {
                return ResourceManager.GetString("FacturacionSelection_ObtenerEtiquetas", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_PagarFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_PagarFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_PreviewFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_PreviewFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_PreviewFactura_Desc {
            get {
                return ResourceManager.GetString("FacturacionSelection_PreviewFactura_Desc", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_PrintPreFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_PrintPreFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ReanudarFactura {
            get {
                return ResourceManager.GetString("FacturacionSelection_ReanudarFactura", resourceCulture);
            }
        }
        
        public static string FacturacionSelection_ReimprimirCFE {
            get {
                return ResourceManager.GetString("FacturacionSelection_ReimprimirCFE", resourceCulture);
            }
        }
    }
}
