namespace MileLio.Commons.UI.Properties {
    public partial class Labels {
        
        public static string IngresoSerieLote_IngresarNroSerie {
            get {
                return ResourceManager.GetString("IngresoSerieLote_IngresarNroSerie", resourceCulture);
            }
        }
        
        public static string InventarioImportPopup_Title {
            get {
                return ResourceManager.GetString("InventarioImportPopup_Title", resourceCulture);
            }
        }
        
        public static string InventarioSelection_DeleteFinalizados {
            get {
                return ResourceManager.GetString("InventarioSelection_DeleteFinalizados", resourceCulture);
            }
        }
        
        public static string InventarioSelection_Inventario {
            get {
                return ResourceManager.GetString("InventarioSelection_Inventario", resourceCulture);
            }
        }
        
        public static string ListaPrecios_SKUWithoutPrecioFijo {
            get {
                return ResourceManager.GetString("ListaPrecios_SKUWithoutPrecioFijo", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_AplanarLista {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_AplanarLista", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_AplanarListaInfo {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_AplanarListaInfo", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_CopiarLista {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_CopiarLista", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_CopiarListaInfo {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_CopiarListaInfo", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_EnviarSucursales {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_EnviarSucursales", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_ErrorListaPreciosActiva {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_ErrorListaPreciosActiva", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_ErrorListaPreciosDesactiva {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_ErrorListaPreciosDesactiva", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_ListaDestino {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_ListaDestino", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_ListaOrigen {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_ListaOrigen", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_QuitarListaBase {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_QuitarListaBase", resourceCulture);
            }
        }
        
        public static string ListaPrecioSelection_VaciarListaOrigen {
            get {
                return ResourceManager.GetString("ListaPrecioSelection_VaciarListaOrigen", resourceCulture);
            }
        }
        
        public static string ListaPreciosPreview_CantArtículos {
            get {
                return ResourceManager.GetString("ListaPreciosPreview_CantArtículos", resourceCulture);
            }
        }
        
        public static string ListaPreciosPreview_Datos {
            get {
                return ResourceManager.GetString("ListaPreciosPreview_Datos", resourceCulture);
            }
        }
        
        public static string ListaPreciosPreview_Title {
            get {
                return ResourceManager.GetString("ListaPreciosPreview_Title", resourceCulture);
            }
        }
        
        public static string LnkFidelizarCliente_Title {
            get {
                return ResourceManager.GetString("LnkFidelizarCliente_Title", resourceCulture);
            }
        }
        
        public static string Login_BtnCerrar {
            get {
                return ResourceManager.GetString("Login_BtnCerrar", resourceCulture);
            }
        }
        
        public static string Login_BtnConfigurarConn {
            get {
                return ResourceManager.GetString("Login_BtnConfigurarConn", resourceCulture);
            }
        }
        
        public static string Login_BtnReintentar {
            get {
                return ResourceManager.GetString("Login_BtnReintentar", resourceCulture);
            }
        }
        
        public static string Login_ErrorConnection {
            get {
                return ResourceManager.GetString("Login_ErrorConnection", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_AgregarCAE {
            get {
                return ResourceManager.GetString("MantenimientoCFE_AgregarCAE", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_AutogenerarCAE {
            get {
                return ResourceManager.GetString("MantenimientoCFE_AutogenerarCAE", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_ImportarCAEs {
            get {
                return ResourceManager.GetString("MantenimientoCFE_ImportarCAEs", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_SolicitarCAES {
            get {
                return ResourceManager.GetString("MantenimientoCFE_SolicitarCAES", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_Title {
            get {
                return ResourceManager.GetString("MantenimientoCFE_Title", resourceCulture);
            }
        }
        
        public static string MantenimientoCFE_UpdateUltimoNro {
            get {
                return ResourceManager.GetString("MantenimientoCFE_UpdateUltimoNro", resourceCulture);
            }
        }
        
        public static string MapeoImpersoras_EmptyFormulario {
            get {
                return ResourceManager.GetString("MapeoImpersoras_EmptyFormulario", resourceCulture);
            }
        }
        
        public static string MapeoImpersoras_EmptyImpresion {
            get {
                return ResourceManager.GetString("MapeoImpersoras_EmptyImpresion", resourceCulture);
            }
        }
        
        public static string MapeoImpersoras_EmptyImpresora {
            get {
                return ResourceManager.GetString("MapeoImpersoras_EmptyImpresora", resourceCulture);
            }
        }
        
        public static string MapeoImpersoras_EmptyTipoDocumento {
            get {
                return ResourceManager.GetString("MapeoImpersoras_EmptyTipoDocumento", resourceCulture);
            }
        }
        
        public static string MapeoImpersoras_OpcionesImpresora_NoUsaDLL {
            get {
                return ResourceManager.GetString("MapeoImpersoras_OpcionesImpresora_NoUsaDLL", resourceCulture);
            }
        }
        
        public static string MapeoImpresaoras_PuertoFiscalNoConfigurado {
            get {
                return ResourceManager.GetString("MapeoImpresaoras_PuertoFiscalNoConfigurado", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_DireccionIP {
            get {
                return ResourceManager.GetString("MapeoImpresoras_DireccionIP", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_GroupConfigFiscal {
            get {
                return ResourceManager.GetString("MapeoImpresoras_GroupConfigFiscal", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_GroupConfigGeneral {
            get {
                return ResourceManager.GetString("MapeoImpresoras_GroupConfigGeneral", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_Impresion {
            get {
                return ResourceManager.GetString("MapeoImpresoras_Impresion", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraFiscalSoloParaTiposDocFiscales {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraFiscalSoloParaTiposDocFiscales", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraModelo {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraModelo", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraNumeroSerie {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraNumeroSerie", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraPuerto {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraPuerto", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraSistema {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraSistema", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ImpresoraSistema_TipoDocManual {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ImpresoraSistema_TipoDocManual", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_ModeloFisaclNoConfigurado {
            get {
                return ResourceManager.GetString("MapeoImpresoras_ModeloFisaclNoConfigurado", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_OpcionesImpresora {
            get {
                return ResourceManager.GetString("MapeoImpresoras_OpcionesImpresora", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_SerieFiscalNoConfigurada {
            get {
                return ResourceManager.GetString("MapeoImpresoras_SerieFiscalNoConfigurada", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_TipoDocRepetido {
            get {
                return ResourceManager.GetString("MapeoImpresoras_TipoDocRepetido", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_TiposDocFiscalesSoloImpresoraFiscal {
            get {
                return ResourceManager.GetString("MapeoImpresoras_TiposDocFiscalesSoloImpresoraFiscal", resourceCulture);
            }
        }
        
        public static string MapeoImpresoras_Title {
            get {
                return ResourceManager.GetString("MapeoImpresoras_Title", resourceCulture);
            }
        }
        
        public static string MapeoImpresorasImprimibleOpciones_Title {
            get {
                return ResourceManager.GetString("MapeoImpresorasImprimibleOpciones_Title", resourceCulture);
            }
        }
        
        public static string MapeoImpresorasOpciones_ValorNoBooleano {
            get {
                return ResourceManager.GetString("MapeoImpresorasOpciones_ValorNoBooleano", resourceCulture);
            }
        }
        
        public static string MapeoImpresorasOpciones_ValorNoEntero {
            get {
                return ResourceManager.GetString("MapeoImpresorasOpciones_ValorNoEntero", resourceCulture);
            }
        }
        
        public static string MapeoImpresorasOpciones_ValorVacio {
            get {
                return ResourceManager.GetString("MapeoImpresorasOpciones_ValorVacio", resourceCulture);
            }
        }
        
        public static string MayorProducto_Artículo {
            get {
                return ResourceManager.GetString("MayorProducto_Artículo", resourceCulture);
            }
        }
        
        public static string MayorProducto_DescripcionAdicional {
            get {
                return ResourceManager.GetString("MayorProducto_DescripcionAdicional", resourceCulture);
            }
        }
        
        public static string MayorProducto_FilterTitle {
            get {
                return ResourceManager.GetString("MayorProducto_FilterTitle", resourceCulture);
            }
        }
        
        public static string MayorProducto_GridTitle {
            get {
                return ResourceManager.GetString("MayorProducto_GridTitle", resourceCulture);
            }
        }
        
        public static string MayorProducto_MayorPorArticulo {
            get {
                return ResourceManager.GetString("MayorProducto_MayorPorArticulo", resourceCulture);
            }
        }
        
        public static string MayorProducto_MayorPorProducto {
            get {
                return ResourceManager.GetString("MayorProducto_MayorPorProducto", resourceCulture);
            }
        }
        
        public static string MayorProducto_MovimientoFisico {
            get {
                return ResourceManager.GetString("MayorProducto_MovimientoFisico", resourceCulture);
            }
        }
        
        public static string MayorProducto_MovimientoReserva {
            get {
                return ResourceManager.GetString("MayorProducto_MovimientoReserva", resourceCulture);
            }
        }
        
        public static string MayorProducto_RefDocumento {
            get {
                return ResourceManager.GetString("MayorProducto_RefDocumento", resourceCulture);
            }
        }
        
        public static string MayorProducto_SelectArticulo {
            get {
                return ResourceManager.GetString("MayorProducto_SelectArticulo", resourceCulture);
            }
        }
        
        public static string MayorProducto_Stock {
            get {
                return ResourceManager.GetString("MayorProducto_Stock", resourceCulture);
            }
        }
        
        public static string MayorProducto_StockAnterior {
            get {
                return ResourceManager.GetString("MayorProducto_StockAnterior", resourceCulture);
            }
        }
        
        public static string MayorProducto_StockDisponible {
            get {
                return ResourceManager.GetString("MayorProducto_StockDisponible", resourceCulture);
            }
        }
        
        public static string MayorProducto_StockFisico {
            get {
                return ResourceManager.GetString("MayorProducto_StockFisico", resourceCulture);
            }
        }
        
        public static string MayorProducto_StockReservado {
            get {
                return ResourceManager.GetString("MayorProducto_StockReservado", resourceCulture);
            }
        }
        
        public static string MayorProducto_Title {
            get {
                return ResourceManager.GetString("MayorProducto_Title", resourceCulture);
            }
        }
        
        public static string MayotProducto_Filtro {
            get {
                return ResourceManager.GetString("MayotProducto_Filtro", resourceCulture);
            }
        }
        
        public static string Menu_ReporteCustom {
            get {
                return ResourceManager.GetString("Menu_ReporteCustom", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Autorizacion {
            get {
                return ResourceManager.GetString("ModificarCobranza_Autorizacion", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_ChequeRecibido {
            get {
                return ResourceManager.GetString("ModificarCobranza_ChequeRecibido", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Documento {
            get {
                return ResourceManager.GetString("ModificarCobranza_Documento", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_EmptyChequeActual {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyChequeActual", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_EmptyMedioDePago {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyMedioDePago", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_EmptyTitularCheque {
            get {
                return ResourceManager.GetString("ModificarCobranza_EmptyTitularCheque", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Lote {
            get {
                return ResourceManager.GetString("ModificarCobranza_Lote", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_ModificarA {
            get {
                return ResourceManager.GetString("ModificarCobranza_ModificarA", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Pagos {
            get {
                return ResourceManager.GetString("ModificarCobranza_Pagos", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Propina {
            get {
                return ResourceManager.GetString("ModificarCobranza_Propina", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_ReciboCompraTitulo {
            get {
                return ResourceManager.GetString("ModificarCobranza_ReciboCompraTitulo", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_SerieYNumero {
            get {
                return ResourceManager.GetString("ModificarCobranza_SerieYNumero", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Tarjeta_AutorizacionNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_AutorizacionNotSelected", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Tarjeta_LoteNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_LoteNotSelected", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Tarjeta_Ultimos4DigitosNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_Ultimos4DigitosNotSelected", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Tarjeta_VoucherNotSelected {
            get {
                return ResourceManager.GetString("ModificarCobranza_Tarjeta_VoucherNotSelected", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_TitleModCobranza {
            get {
                return ResourceManager.GetString("ModificarCobranza_TitleModCobranza", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_TitleRecibo {
            get {
                return ResourceManager.GetString("ModificarCobranza_TitleRecibo", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_TransaccionExterna {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionExterna", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_TransaccionOffline {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionOffline", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_TransaccionOnline {
            get {
                return ResourceManager.GetString("ModificarCobranza_TransaccionOnline", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Ultimos4Digitos {
            get {
                return ResourceManager.GetString("ModificarCobranza_Ultimos4Digitos", resourceCulture);
            }
        }
        
        public static string ModificarCobranza_Voucher {
            get {
                return ResourceManager.GetString("ModificarCobranza_Voucher", resourceCulture);
            }
        }
        
        public static string ModificarValorCotizacion_Tittle {
            get {
                return ResourceManager.GetString("ModificarValorCotizacion_Tittle", resourceCulture);
            }
        }
        
        public static string MovimientoCaja_ContextMenu_SaldoCaja {
            get {
                return ResourceManager.GetString("MovimientoCaja_ContextMenu_SaldoCaja", resourceCulture);
            }
        }
        
        public static string MovimientosCaja_Buscar {
            get {
                return ResourceManager.GetString("MovimientosCaja_Buscar", resourceCulture);
            }
        }
        
        public static string MovimientosStock_FechaDesde {
            get {
                return ResourceManager.GetString("MovimientosStock_FechaDesde", resourceCulture);
            }
        }
        
        public static string MovimientosStock_FechaHasta {
            get {
                return ResourceManager.GetString("MovimientosStock_FechaHasta", resourceCulture);
            }
        }
        
        public static string MovimientosStock_FilterTitle {
            get {
                return ResourceManager.GetString("MovimientosStock_FilterTitle", resourceCulture);
            }
        }
        
        public static string MovimientosStock_Filtro {
            get {
                return ResourceManager.GetString("MovimientosStock_Filtro", resourceCulture);
            }
        }
        
        public static string MovimientosStock_Hora {
            get {
                return ResourceManager.GetString("MovimientosStock_Hora", resourceCulture);
            }
        }
        
        public static string MovimientosStock_Movimiento {
            get {
                return ResourceManager.GetString("MovimientosStock_Movimiento", resourceCulture);
            }
        }
        
        public static string MovimientosStock_NullDeposito {
            get {
                return ResourceManager.GetString("MovimientosStock_NullDeposito", resourceCulture);
            }
        }
        
        public static string MovimientosStock_NullFecha {
            get {
                return ResourceManager.GetString("MovimientosStock_NullFecha", resourceCulture);
            }
        }
        
        public static string MovimientosStock_Title {
            get {
                return ResourceManager.GetString("MovimientosStock_Title", resourceCulture);
            }
        }
        
        public static string MtoBancos_Title {
            get {
                return ResourceManager.GetString("MtoBancos_Title", resourceCulture);
            }
        }
        
        public static string MtoFormularioNumerador_Title {
            get {
                return ResourceManager.GetString("MtoFormularioNumerador_Title", resourceCulture);
            }
        }
        
        public static string MtoFormularios_BtnGenerarFormFiscales {
            get {
                return ResourceManager.GetString("MtoFormularios_BtnGenerarFormFiscales", resourceCulture);
            }
        }
        
        public static string MtoFormularios_NroUnicoEmpresa_Tip {
            get {
                return ResourceManager.GetString("MtoFormularios_NroUnicoEmpresa_Tip", resourceCulture);
            }
        }
        
        public static string MtoImagenes_AsociacionOK {
            get {
                return ResourceManager.GetString("MtoImagenes_AsociacionOK", resourceCulture);
            }
        }
        
        public static string MtoImagenes_AsociarImagen {
            get {
                return ResourceManager.GetString("MtoImagenes_AsociarImagen", resourceCulture);
            }
        }
        
        public static string MtoImagenes_LoadError {
            get {
                return ResourceManager.GetString("MtoImagenes_LoadError", resourceCulture);
            }
        }
        
        public static string MtoImagenes_Title {
            get {
                return ResourceManager.GetString("MtoImagenes_Title", resourceCulture);
            }
        }
        
        public static string NoDisponePermiso {
            get {
                return ResourceManager.GetString("NoDisponePermiso", resourceCulture);
            }
        }
        
        public static string NoEncontradasPopup_Cantidad {
            get {
                return ResourceManager.GetString("NoEncontradasPopup_Cantidad", resourceCulture);
            }
        }
        
        public static string NoEncontradasPopup_Title {
            get {
                return ResourceManager.GetString("NoEncontradasPopup_Title", resourceCulture);
            }
        }
        
        public static string Notificacion_SucursalDestino {
            get {
                return ResourceManager.GetString("Notificacion_SucursalDestino", resourceCulture);
            }
        }
        
        public static string Notificaciones_AreaDestino {
            get {
                return ResourceManager.GetString("Notificaciones_AreaDestino", resourceCulture);
            }
        }
        
        public static string Notificaciones_Asignar {
            get {
                return ResourceManager.GetString("Notificaciones_Asignar", resourceCulture);
            }
        }
        
        public static string Notificaciones_Cerrar {
            get {
                return ResourceManager.GetString("Notificaciones_Cerrar", resourceCulture);
            }
        }
        
        public static string Notificaciones_Desasignar {
            get {
                return ResourceManager.GetString("Notificaciones_Desasignar", resourceCulture);
            }
        }
        
        public static string Notificaciones_Filter_Desde {
            get {
                return ResourceManager.GetString("Notificaciones_Filter_Desde", resourceCulture);
            }
        }
        
        public static string Notificaciones_Filter_Hasta {
            get {
                return ResourceManager.GetString("Notificaciones_Filter_Hasta", resourceCulture);
            }
        }
        
        public static string Notificaciones_Filter_MostrarCerradas {
            get {
                return ResourceManager.GetString("Notificaciones_Filter_MostrarCerradas", resourceCulture);
            }
        }
        
        public static string Notificaciones_FilterType_All {
            get {
                return ResourceManager.GetString("Notificaciones_FilterType_All", resourceCulture);
            }
        }
        
        public static string Notificaciones_FilterType_Month {
            get {
                return ResourceManager.GetString("Notificaciones_FilterType_Month", resourceCulture);
            }
        }
        
        public static string Notificaciones_FilterType_Period {
            get {
                return ResourceManager.GetString("Notificaciones_FilterType_Period", resourceCulture);
            }
        }
        
        public static string Notificaciones_FilterType_Today {
            get {
                return ResourceManager.GetString("Notificaciones_FilterType_Today", resourceCulture);
            }
        }
        
        public static string Notificaciones_FilterType_Week {
            get {
                return ResourceManager.GetString("Notificaciones_FilterType_Week", resourceCulture);
            }
        }
        
        public static string Notificaciones_Filtro {
            get {
                return ResourceManager.GetString("Notificaciones_Filtro", resourceCulture);
            }
        }
        
        public static string Notificaciones_Menu_Plural {
            get {
                return ResourceManager.GetString("Notificaciones_Menu_Plural", resourceCulture);
            }
        }
        
        public static string Notificaciones_Menu_Singular {
            get {
                return ResourceManager.GetString("Notificaciones_Menu_Singular", resourceCulture);
            }
        }
        
        public static string Notificaciones_New {
            get {
                return ResourceManager.GetString("Notificaciones_New", resourceCulture);
            }
        }
        
        public static string Notificaciones_New_Plural {
            get {
                return ResourceManager.GetString("Notificaciones_New_Plural", resourceCulture);
            }
        }
        
        public static string Notificaciones_New_Singluar {
            get {
                return ResourceManager.GetString("Notificaciones_New_Singluar", resourceCulture);
            }
        }
        
        public static string Notificaciones_PopupContent_Plural {
            get {
                return ResourceManager.GetString("Notificaciones_PopupContent_Plural", resourceCulture);
            }
        }
        
        public static string Notificaciones_PopupContent_Singular {
            get {
                return ResourceManager.GetString("Notificaciones_PopupContent_Singular", resourceCulture);
            }
        }
        
        public static string Notificaciones_Reabrir {
            get {
                return ResourceManager.GetString("Notificaciones_Reabrir", resourceCulture);
            }
        }
        
        public static string Notificaciones_SelectUsuario {
            get {
                return ResourceManager.GetString("Notificaciones_SelectUsuario", resourceCulture);
            }
        }
        
        public static string Notificaciones_UsuarioDestino {
            get {
                return ResourceManager.GetString("Notificaciones_UsuarioDestino", resourceCulture);
            }
        }
        
        public static string NotificacionesInbox_DetallesTitle {
            get {
                return ResourceManager.GetString("NotificacionesInbox_DetallesTitle", resourceCulture);
            }
        }
        
        public static string NotificacionesInbox_TomarTarea {
            get {
                return ResourceManager.GetString("NotificacionesInbox_TomarTarea", resourceCulture);
            }
        }
        
        public static string NotificacionMessageViewer_Close {
            get {
                return ResourceManager.GetString("NotificacionMessageViewer_Close", resourceCulture);
            }
        }
        
        public static string NotificacionMessageViewer_MasDatos {
            get {
                return ResourceManager.GetString("NotificacionMessageViewer_MasDatos", resourceCulture);
            }
        }
        
        public static string NotificacionMessageViewer_Title {
            get {
                return ResourceManager.GetString("NotificacionMessageViewer_Title", resourceCulture);
            }
        }
        
        public static string Notifications_ShowRowDetail {
            get {
                return ResourceManager.GetString("Notifications_ShowRowDetail", resourceCulture);
            }
        }
        
        public static string Notifications_ShowRowDetail_Desc {
            get {
                return ResourceManager.GetString("Notifications_ShowRowDetail_Desc", resourceCulture);
            }
        }
        
        public static string NotificationsInbox_Title {
            get {
                return ResourceManager.GetString("NotificationsInbox_Title", resourceCulture);
            }
        }
        
        public static string NotificationsInbox_VenceHoy {
            get {
                return ResourceManager.GetString("NotificationsInbox_VenceHoy", resourceCulture);
            }
        }
        
        public static string NotificationsInbox_Vencida {
            get {
                return ResourceManager.GetString("NotificationsInbox_Vencida", resourceCulture);
            }
        }
        
        public static string NotificationsOutbox_Title {
            get {
                return ResourceManager.GetString("NotificationsOutbox_Title", resourceCulture);
            }
        }
        
        public static string NuevoMensaje_Destinatario {
            get {
                return ResourceManager.GetString("NuevoMensaje_Destinatario", resourceCulture);
            }
        }
        
        public static string NuevoMensaje_DestinatarioTip_AreaSucursal {
            get {
                return ResourceManager.GetString("NuevoMensaje_DestinatarioTip_AreaSucursal", resourceCulture);
            }
        }
        
        public static string NuevoMensaje_DestinatarioTip_Empresa {
            get {
                return ResourceManager.GetString("NuevoMensaje_DestinatarioTip_Empresa", resourceCulture);
            }
        }
        
        public static string NuevoMensaje_DestinatarioTip_Sucursal {
            get {
                return ResourceManager.GetString("NuevoMensaje_DestinatarioTip_Sucursal", resourceCulture);
            }
        }
        
        public static string NuevoMensaje_DestinatarioTip_Usuario {
            get {
                return ResourceManager.GetString("NuevoMensaje_DestinatarioTip_Usuario", resourceCulture);
            }
        }
        
        public static string NumeradoresDocumentos_AddBtn {
            get {
                return ResourceManager.GetString("NumeradoresDocumentos_AddBtn", resourceCulture);
            }
        }
        
        public static string NumeradoresDocumentos_ConfirmDelete {
            get {
                return ResourceManager.GetString("NumeradoresDocumentos_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string NumeradoresDocumentos_Definir {
            get {
                return ResourceManager.GetString("NumeradoresDocumentos_Definir", resourceCulture);
            }
        }
        
        public static string NumeradoresDocumentos_Title {
            get {
                return ResourceManager.GetString("NumeradoresDocumentos_Title", resourceCulture);
            }
        }
        
        public static string NumeroDeSerie {
            get {
                return ResourceManager.GetString("NumeroDeSerie", resourceCulture);
            }
        }
        
        public static string NumeroTarjetaFidelizacion {
            get {
                return ResourceManager.GetString("NumeroTarjetaFidelizacion", resourceCulture);
            }
        }
        
        public static string OpcionesFinanciacion_BancoOtros {
            get {
                return ResourceManager.GetString("OpcionesFinanciacion_BancoOtros", resourceCulture);
            }
        }
        
        public static string OpcionesFinanciacion_MontoInteres {
            get {
                return ResourceManager.GetString("OpcionesFinanciacion_MontoInteres", resourceCulture);
            }
        }
        
        public static string OpcionesFinanciacion_SaldoImpago {
            get {
                return ResourceManager.GetString("OpcionesFinanciacion_SaldoImpago", resourceCulture);
            }
        }
        
        public static string OpcionesFinanciacios_TipPlanesDeshabilitadosPorPromos {
            get {
                return ResourceManager.GetString("OpcionesFinanciacios_TipPlanesDeshabilitadosPorPromos", resourceCulture);
            }
        }
        
        public static string OpcionesFinanciacios_Title {
            get {
                return ResourceManager.GetString("OpcionesFinanciacios_Title", resourceCulture);
            }
        }
        
        public static string OpcionFinanciacion_NotAvailable_Dias {
            get {
                return ResourceManager.GetString("OpcionFinanciacion_NotAvailable_Dias", resourceCulture);
            }
        }
        
        public static string OpcionFinanciacion_NotAvailable_RangoImporte {
            get {
                return ResourceManager.GetString("OpcionFinanciacion_NotAvailable_RangoImporte", resourceCulture);
            }
        }
        
        public static string Orden_ImprimirOrden {
            get {
                return ResourceManager.GetString("Orden_ImprimirOrden", resourceCulture);
            }
        }
        
        public static string OrdenEdit_AddEntregaParcial {
            get {
                return ResourceManager.GetString("OrdenEdit_AddEntregaParcial", resourceCulture);
            }
        }
        
        public static string OrdenEdit_BtnAddEntregaParcial {
            get {
                return ResourceManager.GetString("OrdenEdit_BtnAddEntregaParcial", resourceCulture);
            }
        }
        
        public static string OrdenEdit_CanNoRegistrada_Tooltip {
            get {
                return ResourceManager.GetString("OrdenEdit_CanNoRegistrada_Tooltip", resourceCulture);
            }
        }
        
        public static string OrdenEdit_Cantidad {
            get {
                return ResourceManager.GetString("OrdenEdit_Cantidad", resourceCulture);
            }
        }
        
        public static string OrdenEdit_CantidadNoRegistrada {
            get {
                return ResourceManager.GetString("OrdenEdit_CantidadNoRegistrada", resourceCulture);
            }
        }
        
        public static string OrdenEdit_CantNoRegistradasNotCero {
            get {
                return ResourceManager.GetString("OrdenEdit_CantNoRegistradasNotCero", resourceCulture);
            }
        }
        
        public static string OrdenEdit_CompletarEntregaEstimado {
            get {
                return ResourceManager.GetString("OrdenEdit_CompletarEntregaEstimado", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ConfirmarCerrar {
            get {
                return ResourceManager.GetString("OrdenEdit_ConfirmarCerrar", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ConfirmarDejarAbierta {
            get {
                return ResourceManager.GetString("OrdenEdit_ConfirmarDejarAbierta", resourceCulture);
            }
        }
        
        public static string OrdenEdit_ConfirmarRecepcion {
            get {
                return ResourceManager.GetString("OrdenEdit_ConfirmarRecepcion", resourceCulture);
            }
        }
    }
}
