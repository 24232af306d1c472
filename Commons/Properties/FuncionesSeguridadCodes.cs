/*
 * Holds the security function codes as string constants, each value spelled exactly like its
 * constant's name, so callers compare codes through these names instead of typing the text.
 */
namespace MileLio.Commons.Properties
{
    /// <summary>
    /// The codes of the security functions that roles grant to users (RolFuncion in the schema).
    /// </summary>
    public static class FuncionesSeguridadCodes
    {
        /// <summary>
        /// The three AUDIT_ codes share a prefix so they sort and read together as one group.
        /// </summary>
        public const string AUDIT_AUTORIZACIONES = "AUDIT_AUTORIZACIONES";
        public const string AUDIT_CAJA = "AUDIT_CAJA";
        public const string AUDIT_REMITO = "AUDIT_REMITO";
        public const string CONSULTAR_FACTURAS_VENTA = "CONSULTAR_FACTURAS_VENTA";
        public const string MODIFICAR_CATEGORIA_CLIENTES = "MODIFICAR_CATEGORIA_CLIENTES";
        public const string MODIFICAR_CLASIFICACION_CLIENTE_RETAIL = "MODIFICAR_CLASIFICACION_CLIENTE_RETAIL";
        public const string MODIFICAR_CREDITO_CLIENTES = "MODIFICAR_CREDITO_CLIENTES";
        public const string MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE = "MODIFICAR_PUNTOS_FIDELIZACION_CLIENTE";
        /// <summary>
        /// The OMS_ codes likewise form one group, kept together by their prefix.
        /// </summary>
        public const string OMS_CANCELAR_ORDEN_WEB = "OMS_CANCELAR_ORDEN_WEB";
        public const string OMS_EDITAR_ORDEN_WEB = "OMS_EDITAR_ORDEN_WEB";
        public const string OMS_VER_TODAS_LAS_ORDENES = "OMS_VER_TODAS_LAS_ORDENES";
        public const string RECEPCIONAR_REMITO_DESDE_MANAGER = "RECEPCIONAR_REMITO_DESDE_MANAGER";
        public const string REIMPRESION_CHEQUES = "REIMPRESION_CHEQUES";
        /// <summary>
        /// Renaming a constant is harmless as long as its string value stays the same, since the
        /// value is the code.
        /// </summary>
        public const string REMITIR_CON_STOCK_INSUFICIENTE = "REMITIR_CON_STOCK_INSUFICIENTE";
        public const string VER_COSTOS = "VER_COSTOS";
        public const string VER_SALDO_CLIENTES = "VER_SALDO_CLIENTES";
    }
}
