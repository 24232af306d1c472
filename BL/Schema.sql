-- Schema of the MileLio database (SQLite), applied by the BL when a database is opened with no table.
-- The rule (see BL/Mapeo.cs): a table per entity class (its name), key ID<Table> INTEGER PRIMARY KEY,
-- a column per stored scalar property (same name), ID<Reference> for a reference, ID<Owner> in the
-- rows of an owned list, <Owner>_<List>(ID<Owner>, ID<Child>) for a list of shared entities.
-- Types: TEXT (strings, dates as ISO text), INTEGER (integers, bools, enums), REAL (decimals, doubles), BLOB.
-- An entity whose table has a Borrado column is only marked Borrado when deleted.
-- Later sections are appended below; a column added to an earlier table goes in an ALTER TABLE there.

-- Core: organisation, currency, users and permissions, parameters

CREATE TABLE GrupoComercial (
    IDGrupoComercial INTEGER PRIMARY KEY
);

CREATE TABLE Moneda (
    IDMoneda INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    Simbolo TEXT
);

CREATE TABLE Empresa (
    IDEmpresa INTEGER PRIMARY KEY,
    Nombre TEXT,
    RazonSocial TEXT,
    NroRegImpositivo TEXT,
    TipoDocumentoRegImpositivoDefault INTEGER NOT NULL DEFAULT 0,
    IDTipoDocumentoIdentidadDefault INTEGER,
    IDGrupoComercial INTEGER,
    IDMonedaLocal INTEGER
);

CREATE TABLE Sucursal (
    IDSucursal INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    DescripcionAbreviada TEXT,
    IDEmpresa INTEGER,
    IDDepositoVentas INTEGER,
    IDDireccion INTEGER,
    IDImagenReportes INTEGER,
    EsConsignacion INTEGER NOT NULL DEFAULT 0,
    TipoSucursal INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Sucursal_IDEmpresa ON Sucursal (IDEmpresa);

CREATE TABLE Deposito (
    IDDeposito INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    IDSucursal INTEGER,
    IDUbicacionDefault INTEGER,
    IDDireccion INTEGER,
    EsLogico INTEGER NOT NULL DEFAULT 0,
    Borrado INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Deposito_IDSucursal ON Deposito (IDSucursal);

CREATE TABLE DepositoUbicacion (
    IDDepositoUbicacion INTEGER PRIMARY KEY,
    IDDeposito INTEGER,
    IDPasillo INTEGER,
    IDEstanteria INTEGER,
    IDEstante INTEGER,
    Activa INTEGER NOT NULL DEFAULT 1
);
CREATE INDEX IX_DepositoUbicacion_IDDeposito ON DepositoUbicacion (IDDeposito);

CREATE TABLE Pasillo (
    IDPasillo INTEGER PRIMARY KEY,
    Activo INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE Estanteria (
    IDEstanteria INTEGER PRIMARY KEY
);

CREATE TABLE Estante (
    IDEstante INTEGER PRIMARY KEY
);

CREATE TABLE Usuario (
    IDUsuario INTEGER PRIMARY KEY,
    NombreUsuario TEXT NOT NULL UNIQUE COLLATE NOCASE,
    IDEmpleado INTEGER,
    PasswordHash TEXT
);

CREATE TABLE Rol (
    IDRol INTEGER PRIMARY KEY
);

-- A function (FuncionesSeguridadCodes) that a role grants.
CREATE TABLE RolFuncion (
    IDRolFuncion INTEGER PRIMARY KEY,
    IDRol INTEGER NOT NULL,
    CodigoFuncion TEXT NOT NULL
);
CREATE INDEX IX_RolFuncion_IDRol ON RolFuncion (IDRol);

-- A role of a user over a scope: TipoAmbito is Deposito, Sucursal, Empresa or GrupoComercial; NULL is everywhere.
CREATE TABLE UsuarioRol (
    IDUsuarioRol INTEGER PRIMARY KEY,
    IDUsuario INTEGER NOT NULL,
    IDRol INTEGER NOT NULL,
    TipoAmbito TEXT,
    IDAmbito INTEGER
);
CREATE INDEX IX_UsuarioRol_IDUsuario ON UsuarioRol (IDUsuario);

-- The parameters (ParametrosCodes) with their default value; ParametroInst holds the values given
-- everywhere (TipoAmbito NULL) or for a scope as in UsuarioRol.
CREATE TABLE Parametro (
    IDParametro INTEGER PRIMARY KEY,
    Codigo TEXT NOT NULL UNIQUE,
    Descripcion TEXT,
    ValorPorDefecto TEXT
);

CREATE TABLE ParametroInst (
    IDParametroInst INTEGER PRIMARY KEY,
    CodigoParametro TEXT NOT NULL,
    TipoAmbito TEXT,
    IDAmbito INTEGER,
    Valor TEXT
);
CREATE INDEX IX_ParametroInst_CodigoParametro ON ParametroInst (CodigoParametro);

INSERT INTO Parametro (Codigo, Descripcion, ValorPorDefecto) VALUES
    ('BUSQUEDA_RAPIDA_REMITOS', 'Búsqueda rápida de artículos en remitos', '0'),
    ('CANTIDAD_DECIMALES_AL_FACTURAR', 'Decimales de las cantidades de las líneas', '2'),
    ('CIERRE_CAJA_IMP_CIERRE_Z_ROLLO', 'El cierre Z se imprime en rollo', '0'),
    ('CLIENTE_MAY_CODIGO_AUTO', 'Código de cliente mayorista automático', '0'),
    ('CLIENTE_MAY_NUM_CONTABILIDAD_AUTO', 'Número de contabilidad de cliente mayorista automático', '0'),
    ('CLIENTE_MAY_RUT_REQUERIDO', 'El RUT del cliente mayorista es obligatorio', '0'),
    ('COMPARTIR_PROVEEDORES_EMPRESAS', 'Los proveedores se comparten entre empresas', '0'),
    ('CUPON_CAMBIO_MAIL_REPORTE', 'Reporte del cupón de cambio enviado por mail', NULL),
    ('DIF_MAX_ARQUEO_INGNORA_NOTIFICACION', 'Diferencia máxima de arqueo que no se notifica', '0'),
    ('ELEGIR_REPORTE_IMPRESORA_REMITO', 'Elegir reporte e impresora al imprimir remitos', '0'),
    ('FACTURAR_INMEDIATAMENTE_REMITO', 'Facturar el remito al confirmarlo', '0'),
    ('NO_ADMITIR_DIF_RECEPCION_REMITO', 'No admitir diferencias al recepcionar remitos', '0'),
    ('PEDIDO_REPOSICION_SUC_ORIGEN', 'Sucursal de origen de los pedidos de reposición', NULL),
    ('PERMITIR_REMITIR_CON_STOCK_NEGATIVO', 'Permitir remitir con stock insuficiente', '0'),
    ('REQUERIR_CELULAR_CLIENTES_RETAIL', 'El celular del cliente retail es obligatorio', '0'),
    ('REQUERIR_DIRECCION_CLIENTES', 'La dirección del cliente es obligatoria', '0'),
    ('REQUERIR_FECHA_NACIMIENTO_CLIENTES_RETAIL', 'La fecha de nacimiento del cliente retail es obligatoria', '0'),
    ('SOLICITAR_CONFIRMACION_UNIDADES_REMITO', 'Pedir confirmación de unidades en remitos', '0'),
    ('SOLICITAR_USUARIO_AL_EMITIR_REMITO', 'Pedir usuario al surtir o recepcionar remitos', '0'),
    ('TARJETA_FIDELIZACION_POR_DEFECTO', 'Tarjeta de fidelización de los clientes nuevos', NULL),
    ('TIPO_CLIENTE_RETAIL_DEFAULT', 'Categoría de los clientes retail nuevos', NULL),
    ('USO_CIRCUITO_REMITO', 'Se usa el circuito de remitos (envío y recepción)', '0');

-- The web order (OMS) and returns (RMA) parameters, one row each, that their screens update.
CREATE TABLE Parametros_OMS (
    Nombre_Parametro TEXT PRIMARY KEY,
    Valor_Parametro TEXT
);
INSERT INTO Parametros_OMS (Nombre_Parametro, Valor_Parametro) VALUES
    ('SUCURSAL_ABASTECIMIENTO', NULL),
    ('SUCURSAL_RETIRO_DEFAULT', NULL),
    ('ID_REMITO_DEFAULT', NULL),
    ('MAIL_ADMIN_OMS', NULL),
    ('ID_REPORTE_DEFAULT', NULL),
    ('FACTURAR_AL_INICIAR_PROCESO_OMS', NULL);

CREATE TABLE Parametros_RMA (
    Nombre_Parametro TEXT PRIMARY KEY,
    Valor_Parametro TEXT
);
INSERT INTO Parametros_RMA (Nombre_Parametro, Valor_Parametro) VALUES
    ('SUCURSAL_SERVICIO_TECNICO_DEFAULT', NULL),
    ('POS_SUCURSAL_FACTURACION', NULL),
    ('ID_TIPO_DOCUMENTO_DEFAULT', NULL),
    ('ID_REPORTE_RMA_DEFAULT', NULL),
    ('ID_REPORTE_ETIQUETAS', NULL);

-- Stock
-- Products: a Producto (shared by the companies) has SKUs (sizes, colours); a company sells it as a
-- ProductoEmpresa whose SKUEmpresa rows carry the barcodes (CodigoBarra) and the quality.

CREATE TABLE UnidadGestion (
    IDUnidadGestion INTEGER PRIMARY KEY,
    Nombre TEXT,
    UsaTalles INTEGER NOT NULL DEFAULT 0
);

-- The categories that make up the structure of a management unit.
CREATE TABLE EstructuraUnidadGestion (
    IDEstructuraUnidadGestion INTEGER PRIMARY KEY,
    IDUnidadGestion INTEGER NOT NULL,
    IDCategoria INTEGER NOT NULL,
    Orden INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_EstructuraUnidadGestion_IDUnidadGestion ON EstructuraUnidadGestion (IDUnidadGestion);

CREATE TABLE CategoriaProducto (
    IDCategoriaProducto INTEGER PRIMARY KEY,
    Nombre TEXT
);

-- A category value of a product (IDProducto) or of one of its SKUs (IDSKU).
CREATE TABLE CategoriaProductoValor (
    IDCategoriaProductoValor INTEGER PRIMARY KEY,
    IDCategoria INTEGER NOT NULL,
    Valor TEXT,
    IDProducto INTEGER,
    IDSKU INTEGER
);
CREATE INDEX IX_CategoriaProductoValor_IDProducto ON CategoriaProductoValor (IDProducto);
CREATE INDEX IX_CategoriaProductoValor_IDSKU ON CategoriaProductoValor (IDSKU);

CREATE TABLE Calidad (
    IDCalidad INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE Talle (
    IDTalle INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT
);

CREATE TABLE Temporada (
    IDTemporada INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT
);

-- The extra fields (Datos X) that the edit forms show for a table: a property of the entity,
-- its label and its type (BOOL, INT, STRING, ...).
CREATE TABLE ConfiguracionCampoDatoX (
    IDConfiguracionCampoDatoX INTEGER PRIMARY KEY,
    NombreTabla TEXT NOT NULL,
    NombreCampo TEXT NOT NULL,
    TextoMostrar TEXT,
    TipoDatos TEXT NOT NULL,
    DatosLov TEXT
);

CREATE TABLE Imagen (
    IDImagen INTEGER PRIMARY KEY,
    Img BLOB,
    Thumbnail BLOB,
    ImageURL TEXT
);

CREATE TABLE Proveedor (
    IDProveedor INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    NumRegImpositivo TEXT,
    NroContabilidad TEXT
);

CREATE TABLE Impuesto (
    IDImpuesto INTEGER PRIMARY KEY,
    Codigo TEXT,
    Tasa REAL NOT NULL DEFAULT 0
);

CREATE TABLE TipoProducto (
    IDTipoProducto INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE Producto (
    IDProducto INTEGER PRIMARY KEY,
    CodigoInterno TEXT,
    GTIN TEXT,
    Nombre TEXT,
    Descripcion TEXT,
    IDTipoProducto INTEGER,
    IDUnidadGestion INTEGER,
    IDTemporada INTEGER,
    tTemporalidad INTEGER NOT NULL DEFAULT 0,
    TemporadaANivelProducto INTEGER NOT NULL DEFAULT 0,
    IDImagenPrincipal INTEGER,
    UsaLote INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Producto_CodigoInterno ON Producto (CodigoInterno);

CREATE TABLE ProductoEmpresa (
    IDProductoEmpresa INTEGER PRIMARY KEY,
    IDProducto INTEGER NOT NULL,
    IDEmpresa INTEGER NOT NULL,
    IDProveedor INTEGER,
    IDImpuesto INTEGER,
    HabilitadoVenta INTEGER NOT NULL DEFAULT 1,
    Activo INTEGER NOT NULL DEFAULT 1,
    ALiquidar INTEGER NOT NULL DEFAULT 0,
    SaldoNivelProducto INTEGER NOT NULL DEFAULT 0,
    Importado INTEGER NOT NULL DEFAULT 0,
    TagOn INTEGER NOT NULL DEFAULT 0,
    FechaInicioVenta TEXT
);
CREATE INDEX IX_ProductoEmpresa_IDProducto ON ProductoEmpresa (IDProducto);

CREATE TABLE SKU (
    IDSKU INTEGER PRIMARY KEY,
    Nombre TEXT,
    IDProducto INTEGER NOT NULL,
    IDTalle INTEGER,
    IDTemporada INTEGER,
    ContabilizaStock INTEGER NOT NULL DEFAULT 1
);
CREATE INDEX IX_SKU_IDProducto ON SKU (IDProducto);

-- IDCodigoInterno: the barcode (of its CodigoBarra rows) that is the SKU's internal code.
CREATE TABLE SKUEmpresa (
    IDSKUEmpresa INTEGER PRIMARY KEY,
    IDSKU INTEGER NOT NULL,
    IDProductoEmpresa INTEGER NOT NULL,
    IDCalidad INTEGER,
    IDCodigoInterno INTEGER,
    EsSaldo INTEGER NOT NULL DEFAULT 0,
    EstadoSKU INTEGER NOT NULL DEFAULT 0,
    PacksMayorista INTEGER
);
CREATE INDEX IX_SKUEmpresa_IDProductoEmpresa ON SKUEmpresa (IDProductoEmpresa);

CREATE TABLE CodigoBarra (
    IDCodigoBarra INTEGER PRIMARY KEY,
    CodigoBarras TEXT NOT NULL,
    IDSKUEmpresa INTEGER
);
CREATE INDEX IX_CodigoBarra_CodigoBarras ON CodigoBarra (CodigoBarras COLLATE NOCASE);
CREATE INDEX IX_CodigoBarra_IDSKUEmpresa ON CodigoBarra (IDSKUEmpresa);

-- The components of a pack: Cantidad units of IDComponente in one unit of IDSKUEmpresa.
CREATE TABLE SKUEmpresaComponente (
    IDSKUEmpresaComponente INTEGER PRIMARY KEY,
    IDSKUEmpresa INTEGER NOT NULL,
    IDComponente INTEGER NOT NULL,
    Cantidad REAL NOT NULL
);
CREATE INDEX IX_SKUEmpresaComponente_IDSKUEmpresa ON SKUEmpresaComponente (IDSKUEmpresa);

-- Prices: a list (its currency; TipoListaPrecios PRECIO_COSTO holds costs) gives each SKU a price
-- from a date on; a branch sells with the lists assigned to it, from a date on.
CREATE TABLE ListaPrecio (
    IDListaPrecio INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    Descripcion TEXT,
    IDMoneda INTEGER,
    TipoListaPrecios INTEGER NOT NULL DEFAULT 0,
    PreciosIncluyenIVA INTEGER NOT NULL DEFAULT 1,
    Activa INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE ListaPrecioSucursal (
    IDListaPrecioSucursal INTEGER PRIMARY KEY,
    IDSucursal INTEGER NOT NULL,
    IDListaPrecio INTEGER NOT NULL,
    FechaDesde TEXT,
    FechaHasta TEXT,
    Orden INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE PrecioSKU (
    IDPrecioSKU INTEGER PRIMARY KEY,
    IDListaPrecio INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    Precio REAL NOT NULL,
    FechaDesde TEXT
);
CREATE INDEX IX_PrecioSKU_IDSKUEmpresa ON PrecioSKU (IDSKUEmpresa, IDListaPrecio);

-- The interbank rate of a currency: what one unit of it is worth in the company's local currency, from Fecha on.
CREATE TABLE CotizacionInterbancaria (
    IDCotizacionInterbancaria INTEGER PRIMARY KEY,
    IDMoneda INTEGER NOT NULL,
    Fecha TEXT NOT NULL,
    Cotizacion REAL NOT NULL
);

-- Documents, their pre-printed numbering per point of sale, printers and report layouts.
CREATE TABLE TipoDocumento (
    IDTipoDocumento INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT,
    Tipo INTEGER,
    Modo TEXT,
    InternoSistema INTEGER NOT NULL DEFAULT 0,
    AdmiteCancelacion INTEGER NOT NULL DEFAULT 0,
    CalculaImpuestos INTEGER NOT NULL DEFAULT 0,
    EsContado INTEGER NOT NULL DEFAULT 0,
    EsDevolucion INTEGER NOT NULL DEFAULT 0,
    GeneraAsiento INTEGER NOT NULL DEFAULT 0,
    MueveStock INTEGER NOT NULL DEFAULT 1,
    IDTipoMovimientoCaja INTEGER,
    PreImpresoCorrelativo INTEGER NOT NULL DEFAULT 0,
    RequiereFactura INTEGER NOT NULL DEFAULT 0,
    IDImagenMenu INTEGER,
    IDTipoDocContraDoc INTEGER,
    CantLineasFormulario INTEGER NOT NULL DEFAULT 0,
    TipoDocumentoRemitoDestino INTEGER NOT NULL DEFAULT 0,
    Manual INTEGER NOT NULL DEFAULT 0,
    IDEmpresa INTEGER,
    Activo INTEGER NOT NULL DEFAULT 1
);

CREATE TABLE TipoDocumento_RolesAutorizados (
    IDTipoDocumento INTEGER NOT NULL,
    IDRol INTEGER NOT NULL
);

CREATE TABLE POS (
    IDPOS INTEGER PRIMARY KEY,
    IDSucursal INTEGER,
    Numero INTEGER NOT NULL DEFAULT 0,
    Nombre TEXT
);

-- The document types a point of sale issues.
CREATE TABLE TipoDocumentoUsuario (
    IDTipoDocumentoUsuario INTEGER PRIMARY KEY,
    IDPOS INTEGER NOT NULL,
    IDTipoDocumento INTEGER
);

-- The next number of a document type at a point of sale (IDPOS NULL: the company's own series).
CREATE TABLE NumeradorDocumento (
    IDNumeradorDocumento INTEGER PRIMARY KEY,
    IDTipoDocumento INTEGER NOT NULL,
    IDPOS INTEGER,
    Serie TEXT,
    ProximoNumero INTEGER NOT NULL DEFAULT 1,
    NumeroHasta INTEGER
);

CREATE TABLE ReporteLayout (
    IDReporteLayout INTEGER PRIMARY KEY,
    Nombre TEXT,
    TipoReporte INTEGER,
    Layout BLOB
);

-- The printer and layout that a point of sale uses for a document type (or a negative code for
-- package labels, -5000, and shipping labels, -6000); NombreImpresoraSistema is the printer's
-- address: host:port for a network printer, else a device or file path.
CREATE TABLE MapeoImpresoraLocal (
    IDMapeoImpresoraLocal INTEGER PRIMARY KEY,
    IDPOS INTEGER NOT NULL,
    IDTipoDocumento INTEGER NOT NULL,
    IDReporteLayout INTEGER,
    NombreImpresoraSistema TEXT,
    ImplImprimible TEXT,
    EsEtiquetas INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE DataImportFormat (
    IDDataImportFormat INTEGER PRIMARY KEY,
    Nombre TEXT,
    DataImportType INTEGER NOT NULL,
    Separador TEXT NOT NULL DEFAULT ';',
    TieneEncabezado INTEGER NOT NULL DEFAULT 0,
    Campos TEXT NOT NULL
);

CREATE TABLE Autorizacion (
    IDAutorizacion INTEGER PRIMARY KEY,
    Entidad TEXT,
    IDEntidad INTEGER,
    Fecha TEXT,
    IDUsuarioAutorizaAccion INTEGER,
    IDUsuarioAutorizaSistema INTEGER,
    TextoAutorizacion TEXT,
    TextoAutorizacionUsuario TEXT,
    IDPOS INTEGER,
    EstadoAuditoria INTEGER NOT NULL DEFAULT 0,
    ComentariosAuditoria TEXT,
    IDUsuarioAuditoria INTEGER
);

-- Customers (a hierarchy told apart by Discriminador) and the sales that stock queries read.
CREATE TABLE Cliente (
    IDCliente INTEGER PRIMARY KEY,
    Discriminador TEXT,
    Codigo TEXT,
    Nombre TEXT,
    Apellido TEXT,
    NombreApellido TEXT,
    Email TEXT,
    IDEmpresa INTEGER,
    Borrado INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Factura (
    IDFactura INTEGER PRIMARY KEY,
    IDTipoDocumento INTEGER,
    IDSucursal INTEGER,
    IDCliente INTEGER,
    IDMoneda INTEGER,
    Fecha TEXT,
    Anulada INTEGER NOT NULL DEFAULT 0,
    ConPlanDeEntrega INTEGER NOT NULL DEFAULT 0
);

-- Cantidad is negative on returns; Costo is the unit cost at the time of the sale.
CREATE TABLE FacturaLinea (
    IDFacturaLinea INTEGER PRIMARY KEY,
    IDFactura INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    Cantidad REAL NOT NULL,
    PrecioUnitario REAL NOT NULL DEFAULT 0,
    Costo REAL
);
CREATE INDEX IX_FacturaLinea_IDFactura ON FacturaLinea (IDFactura);

-- Orders between branches (IDSucursalOrigen serves IDSucursalDestino) or of a customer.
CREATE TABLE Pedido (
    IDPedido INTEGER PRIMARY KEY,
    SerieInterna TEXT,
    NumeroInterno INTEGER NOT NULL DEFAULT 0,
    SerieYNroInterno TEXT,
    Descripcion TEXT,
    IDTipoDocumento INTEGER,
    EstadoPedido INTEGER NOT NULL DEFAULT 0,
    IDEmpresa INTEGER,
    IDSucursalOrigen INTEGER,
    IDSucursalDestino INTEGER,
    IDDepositoDestino INTEGER,
    IDCliente INTEGER,
    IDMoneda INTEGER,
    Fecha TEXT,
    IDUsuarioPicking INTEGER
);

-- CantidadServida: the units that confirmed delivery notes took from this line.
CREATE TABLE PedidoSKU (
    IDPedidoSKU INTEGER PRIMARY KEY,
    IDPedido INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    Cantidad REAL NOT NULL,
    CantidadServida REAL NOT NULL DEFAULT 0,
    PrecioUnitarioIvaInc REAL NOT NULL DEFAULT 0,
    Total_Linea REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_PedidoSKU_IDPedido ON PedidoSKU (IDPedido);

-- Delivery notes. EsFinalOrdenWeb: the note that closes a web order. The stock moves are in MovimientoStock.
CREATE TABLE Remito (
    IDRemito INTEGER PRIMARY KEY,
    SerieInterna TEXT,
    NumeroInterno INTEGER NOT NULL DEFAULT 0,
    Descripcion TEXT,
    IDTipoDocumento INTEGER,
    EstadoRemito INTEGER NOT NULL DEFAULT 0,
    IDEmpresa INTEGER,
    IDSucursal INTEGER,
    IDCliente INTEGER,
    IDDepositoOrigen INTEGER,
    IDDepositoDestino INTEGER,
    IDDireccionDestino INTEGER,
    IDOrdenWeb INTEGER,
    EsFinalOrdenWeb INTEGER NOT NULL DEFAULT 0,
    IDPedido INTEGER,
    IDMoneda INTEGER,
    FechaDocumento TEXT,
    FechaEnviar TEXT,
    FechaEstimadaArribo TEXT,
    FechaImpresion TEXT,
    FechaConfirmacion TEXT,
    FechaEnvio TEXT,
    FechaRecepcion TEXT,
    Bultos INTEGER,
    IDUsuarioConfirmacion INTEGER,
    IDUsuarioEntrega INTEGER,
    IDUsuarioRecepcion INTEGER,
    IDDepositoUbicacionRecepcion INTEGER
);
CREATE INDEX IX_Remito_IDDepositoOrigen ON Remito (IDDepositoOrigen);
CREATE INDEX IX_Remito_IDDepositoDestino ON Remito (IDDepositoDestino);

-- AccionDiferencia: how a reception difference was resolved (ArticuloRemito.AccionesDiferenciasRemito).
CREATE TABLE RemitoLinea (
    IDRemitoLinea INTEGER PRIMARY KEY,
    IDRemito INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    PrecioUnitario REAL NOT NULL DEFAULT 0,
    CantidadEnviar REAL NOT NULL DEFAULT 0,
    CantidadEnviada REAL NOT NULL DEFAULT 0,
    CantidadRecibida REAL NOT NULL DEFAULT 0,
    TextoLote TEXT,
    IDPedidoSKUAbastece INTEGER,
    IDDepositoUbicacion INTEGER,
    AccionDiferencia INTEGER
);
CREATE INDEX IX_RemitoLinea_IDRemito ON RemitoLinea (IDRemito);

CREATE TABLE Inventario (
    IDInventario INTEGER PRIMARY KEY,
    IDDeposito INTEGER NOT NULL,
    FechaInicio TEXT NOT NULL,
    FechaRegularizacion TEXT,
    ComentariosRegularizacion TEXT
);

-- Purchase orders (Orden) from a supplier, received in partial deliveries.
CREATE TABLE Orden (
    IDOrden INTEGER PRIMARY KEY,
    IDProveedor INTEGER,
    IDSucursalRecepcion INTEGER,
    Fecha TEXT
);

CREATE TABLE OrdenSKU (
    IDOrdenSKU INTEGER PRIMARY KEY,
    IDOrden INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    Cantidad REAL NOT NULL DEFAULT 0,
    PrecioUnitario REAL NOT NULL DEFAULT 0
);

-- FechaRecepcion is set when the delivery is received (it moves stock once).
CREATE TABLE OrdenEntregaParcial (
    IDOrdenEntregaParcial INTEGER PRIMARY KEY,
    IDOrden INTEGER NOT NULL,
    IDProveedor INTEGER,
    FechaEstimadaEntrega TEXT,
    IDDepositoUbicacionIngreso INTEGER,
    FechaRecepcion TEXT
);

CREATE TABLE OrdenEntregaParcialSKU (
    IDOrdenEntregaParcialSKU INTEGER PRIMARY KEY,
    IDEntregaParcial INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    CantEstimada REAL NOT NULL DEFAULT 0,
    CantEntregada REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_OrdenEntregaParcialSKU_IDEntregaParcial ON OrdenEntregaParcialSKU (IDEntregaParcial);

-- Every change of stock: Cantidad units (negative when they leave) of a SKU in a warehouse and
-- location, with the document that made it. The stock of a warehouse at a date is the sum of its
-- moves up to that date. TipoMovimiento: a TipoMovimientoStock (BL).
CREATE TABLE MovimientoStock (
    IDMovimientoStock INTEGER PRIMARY KEY,
    Fecha TEXT NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    IDDeposito INTEGER NOT NULL,
    IDDepositoUbicacion INTEGER,
    Cantidad REAL NOT NULL,
    TipoMovimiento INTEGER NOT NULL,
    IDRemito INTEGER,
    IDInventario INTEGER,
    IDOrdenEntregaParcial INTEGER,
    IDUsuario INTEGER,
    Comentarios TEXT
);
CREATE INDEX IX_MovimientoStock_Deposito ON MovimientoStock (IDDeposito, IDSKUEmpresa, Fecha);
CREATE INDEX IX_MovimientoStock_IDRemito ON MovimientoStock (IDRemito);

-- Busquedas
-- Cash registers of a branch (a point of sale accumulates in one, POS.IDCajaAcumula) and their
-- counts: an opening (tTipoArqueo 0) and its closing (1, IDAperturaCaja the opening), with the
-- values counted per currency and means of payment. MontoDiferencia is real less theoretical in
-- the company's local currency; tEstadoAuditoria is an EstadoAuditoria.
ALTER TABLE POS ADD COLUMN IDCajaAcumula INTEGER;

CREATE TABLE Caja (
    IDCaja INTEGER PRIMARY KEY,
    NombreCaja TEXT,
    Nombre TEXT,
    IDSucursal INTEGER NOT NULL
);
CREATE INDEX IX_Caja_IDSucursal ON Caja (IDSucursal);

CREATE TABLE TipoMedioPago (
    IDTipoMedioPago INTEGER PRIMARY KEY,
    Nombre TEXT,
    TipoMPago INTEGER
);

CREATE TABLE ArqueoCaja (
    IDArqueoCaja INTEGER PRIMARY KEY,
    IDCaja INTEGER NOT NULL,
    IDUsuario INTEGER,
    IDAperturaCaja INTEGER,
    Fecha TEXT NOT NULL,
    tTipoArqueo INTEGER NOT NULL DEFAULT 0,
    tEstadoAuditoria INTEGER NOT NULL DEFAULT 0,
    MontoDiferencia REAL NOT NULL DEFAULT 0,
    TotalVentasML REAL NOT NULL DEFAULT 0,
    SerieInterna TEXT,
    NumeroInterno INTEGER NOT NULL DEFAULT 0,
    Comentarios TEXT,
    FechaEntrega TEXT,
    ComentariosEntrega TEXT,
    ComentariosAuditoría TEXT,
    IDUsuarioAuditoria INTEGER,
    FechaAuditoria TEXT,
    FechaPasajeContabilidad TEXT
);
CREATE INDEX IX_ArqueoCaja_IDCaja ON ArqueoCaja (IDCaja, Fecha);
CREATE INDEX IX_ArqueoCaja_IDAperturaCaja ON ArqueoCaja (IDAperturaCaja);

-- tTipoValorArqueo: a TipoValorArqueo (AperturaCaja: the cash the register opened with).
CREATE TABLE ArqueoValorCaja (
    IDArqueoValorCaja INTEGER PRIMARY KEY,
    IDArqueoCaja INTEGER NOT NULL,
    tTipoValorArqueo INTEGER NOT NULL DEFAULT 0,
    IDMoneda INTEGER,
    IDTipoMedioPago INTEGER,
    Nombre TEXT,
    MontoTeorico REAL NOT NULL DEFAULT 0,
    MontoReal REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_ArqueoValorCaja_IDArqueoCaja ON ArqueoValorCaja (IDArqueoCaja);

-- A sale belongs to the register session (the opening count) it was made in; its payments are
-- FacturaMedioPago rows, the received cheques among them (those with NumeroCheque).
ALTER TABLE Factura ADD COLUMN IDArqueoCaja INTEGER;

CREATE TABLE Banco (
    IDBanco INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT
);

CREATE TABLE FacturaMedioPago (
    IDFacturaMedioPago INTEGER PRIMARY KEY,
    IDFactura INTEGER NOT NULL,
    IDTipoMedioPago INTEGER,
    IDMoneda INTEGER,
    Importe REAL NOT NULL DEFAULT 0,
    NumeroCheque TEXT,
    IDBanco INTEGER,
    FechaVencimiento TEXT
);
CREATE INDEX IX_FacturaMedioPago_IDFactura ON FacturaMedioPago (IDFactura);

-- Estado is an EstadoChequeEmitido; FechaImpresion is set when the cheque is printed.
CREATE TABLE ChequeEmitido (
    IDChequeEmitido INTEGER PRIMARY KEY,
    Serie TEXT,
    Numero INTEGER NOT NULL,
    IDBanco INTEGER NOT NULL,
    IDMoneda INTEGER NOT NULL,
    Importe REAL NOT NULL,
    PagueseA TEXT,
    IDProveedor INTEGER,
    FechaEmision TEXT NOT NULL,
    FechaPagoDiferido TEXT,
    FechaImpresion TEXT,
    Estado INTEGER NOT NULL DEFAULT 0,
    IngresoManual INTEGER NOT NULL DEFAULT 0
);

-- Customers: wholesale ones (ClienteMayorista) are deleted by setting Borrado; ListaNegra marks
-- the blacklisted. Employees (Empleado) are customers too, with their number and type. The
-- addresses of a wholesale customer's company data are DatosEmpresaDireccion rows.
ALTER TABLE Cliente ADD COLUMN Telefono1 TEXT;
ALTER TABLE Cliente ADD COLUMN Telefono2 TEXT;
ALTER TABLE Cliente ADD COLUMN EmpresaCliente TEXT;
ALTER TABLE Cliente ADD COLUMN NumeroRegistroImpositivo TEXT;
ALTER TABLE Cliente ADD COLUMN IDCategoriaCliente INTEGER;
ALTER TABLE Cliente ADD COLUMN DatosEnvio TEXT;
ALTER TABLE Cliente ADD COLUMN FechaCreacion TEXT;
ALTER TABLE Cliente ADD COLUMN CondicionesFacturacion TEXT;
ALTER TABLE Cliente ADD COLUMN ListaNegra INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Cliente ADD COLUMN IDDatosEmpresa INTEGER;
ALTER TABLE Cliente ADD COLUMN NumeroEmpleado INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Cliente ADD COLUMN IDTipoEmpleado INTEGER;

CREATE TABLE CategoriaClienteRetail (
    IDCategoriaClienteRetail INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE DatosEmpresa (
    IDDatosEmpresa INTEGER PRIMARY KEY
);

CREATE TABLE Direccion (
    IDDireccion INTEGER PRIMARY KEY,
    Calle TEXT,
    Numero TEXT,
    Apartamento TEXT,
    Ciudad TEXT,
    Localidad TEXT,
    Estado TEXT,
    Pais TEXT,
    CodigoPostal TEXT
);

CREATE TABLE DatosEmpresaDireccion (
    IDDatosEmpresaDireccion INTEGER PRIMARY KEY,
    IDDatosEmpresa INTEGER NOT NULL,
    IDDireccion INTEGER,
    tTipo INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_DatosEmpresaDireccion_IDDatosEmpresa ON DatosEmpresaDireccion (IDDatosEmpresa);

CREATE TABLE TipoEmpleado (
    IDTipoEmpleado INTEGER PRIMARY KEY,
    Nombre TEXT
);

-- The branches an employee (IDCliente) works at.
CREATE TABLE SucursalEmpleadosFijos (
    IDSucursalEmpleadosFijos INTEGER PRIMARY KEY,
    IDCliente INTEGER NOT NULL,
    IDSucursal INTEGER NOT NULL,
    IDTipoEmpleado INTEGER
);
CREATE INDEX IX_SucursalEmpleadosFijos_IDCliente ON SucursalEmpleadosFijos (IDCliente);

ALTER TABLE Usuario ADD COLUMN Activo INTEGER NOT NULL DEFAULT 1;
-- A supplier of one company (IDEmpresa), or of all when NULL.
ALTER TABLE Proveedor ADD COLUMN IDEmpresa INTEGER;
ALTER TABLE Sucursal ADD COLUMN Borrado INTEGER NOT NULL DEFAULT 0;

-- Orders: NroPedidoExterno is the number a customer's system gives it; Cancelado, an order
-- cancelled as a whole.
ALTER TABLE Pedido ADD COLUMN NroPedidoExterno TEXT;
ALTER TABLE Pedido ADD COLUMN Cancelado INTEGER NOT NULL DEFAULT 0;

-- Goods lent to a customer, one row per SKU: the units go back (CantidadDevuelta) or are
-- invoiced (CantidadFacturada); the rest is pending. PrecioUnitario NULL: priced when printed.
CREATE TABLE PrestamoMercaderia (
    IDPrestamoMercaderia INTEGER PRIMARY KEY,
    Fecha TEXT NOT NULL,
    IDCliente INTEGER NOT NULL,
    IDSucursal INTEGER NOT NULL,
    IDMoneda INTEGER,
    IDSKUEmpresa INTEGER NOT NULL,
    Cantidad REAL NOT NULL,
    CantidadDevuelta REAL NOT NULL DEFAULT 0,
    CantidadFacturada REAL NOT NULL DEFAULT 0,
    PrecioUnitario REAL,
    Comentarios TEXT
);
CREATE INDEX IX_PrestamoMercaderia_IDCliente ON PrestamoMercaderia (IDCliente, Fecha);

CREATE TABLE Area (
    IDArea INTEGER PRIMARY KEY,
    Codigo TEXT,
    Nombre TEXT
);

CREATE TABLE TipoFalla (
    IDTipoFalla INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE FallaMercaderia (
    IDFallaMercaderia INTEGER PRIMARY KEY,
    Falla TEXT,
    IDTipoFalla INTEGER
);

-- TipoPromocionComision: a TipoPromocionComision.
CREATE TABLE Promocion (
    IDPromocion INTEGER PRIMARY KEY,
    Nombre TEXT,
    Descripcion TEXT,
    Habilitada INTEGER NOT NULL DEFAULT 1,
    IDEmpresa INTEGER,
    TipoPromocionComision INTEGER NOT NULL DEFAULT 0
);

-- Import folders; Estado is 'Abierta' or 'Cerrada'.
CREATE TABLE CarpetaImportacion (
    IDCarpetaImportacion INTEGER PRIMARY KEY,
    NumeroCarpeta TEXT,
    DUA TEXT,
    Descripcion TEXT,
    FechaApertura TEXT,
    FechaCierre TEXT,
    Estado TEXT NOT NULL DEFAULT 'Abierta',
    RatioNacionalizacion REAL NOT NULL DEFAULT 0,
    FechaPasajeContabilidad TEXT,
    Cotizacion REAL NOT NULL DEFAULT 0,
    FechaConocimientoEmbarque TEXT,
    LOG TEXT
);

-- A warehouse whose stock another system keeps: receiving delivery notes into it moves no stock here.
ALTER TABLE Deposito ADD COLUMN DepositoConInterfazStock INTEGER NOT NULL DEFAULT 0;

-- Web orders, as far as their delivery notes move them (Estado: OrdenWebEstado).
CREATE TABLE OrdenWeb (
    IDOrdenWeb INTEGER PRIMARY KEY,
    IDBranch INTEGER,
    Type INTEGER,
    BillID INTEGER,
    ArticleAmount INTEGER,
    IDPickupBranch INTEGER,
    Observation TEXT,
    IDClient INTEGER,
    Estado INTEGER NOT NULL DEFAULT 0
);

-- OMS
-- Web orders: NroOrdenWeb is the shop's number of the order, Type an OrderType (its values are
-- those of OrdenWebTipoPickup), BillID its invoice (NULL once a suspended invoice is deleted),
-- IDPickupBranch the branch the customer picks it up at (Parametros_OMS SUCURSAL_RETIRO_DEFAULT
-- when NULL). A cancelled order keeps the reason and date.
ALTER TABLE OrdenWeb ADD COLUMN NroOrdenWeb TEXT;
ALTER TABLE OrdenWeb ADD COLUMN Fecha TEXT;
ALTER TABLE OrdenWeb ADD COLUMN Despachante TEXT;
ALTER TABLE OrdenWeb ADD COLUMN MotivoCancelacion TEXT;
ALTER TABLE OrdenWeb ADD COLUMN FechaCancelacion TEXT;
CREATE INDEX IX_OrdenWeb_Fecha ON OrdenWeb (Fecha);

-- The articles of a web order, each supplied by a branch (IDSucursalOrigen; Parametros_OMS
-- SUCURSAL_ABASTECIMIENTO when NULL). A line from another branch travels to the pickup branch on
-- a delivery note (IDRemito, whose pending state reserves its units at the origin); a line of the
-- pickup branch itself is reserved there (Reservado). A legacy order has no lines: only its notes
-- and its invoice tell its articles.
CREATE TABLE OrdenWebLinea (
    IDOrdenWebLinea INTEGER PRIMARY KEY,
    IDOrdenWeb INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    Cantidad INTEGER NOT NULL DEFAULT 1,
    IDSucursalOrigen INTEGER,
    IDRemito INTEGER,
    Reservado INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_OrdenWebLinea_IDOrdenWeb ON OrdenWebLinea (IDOrdenWeb);

-- The branches that supply web orders, first the lowest Prioridad (all branches when none is set).
CREATE TABLE PrioridadSucursalOMS (
    IDPrioridadSucursalOMS INTEGER PRIMARY KEY,
    IDSucursal INTEGER NOT NULL UNIQUE,
    Prioridad INTEGER NOT NULL
);

-- Where the branches are, for the map of the order editing.
ALTER TABLE Sucursal ADD COLUMN UbicacionLatitud REAL;
ALTER TABLE Sucursal ADD COLUMN UbicacionLongitud REAL;

-- Retail customers: their identity document and mobile.
ALTER TABLE Cliente ADD COLUMN DocumentoIdentidad TEXT;
ALTER TABLE Cliente ADD COLUMN Celular TEXT;

-- Invoices: a suspended one is not finished yet (its tax data may still be set); IDFacturaAnulada
-- is the invoice that this document cancels (its contradocument); TextoLinea what a line says.
ALTER TABLE Factura ADD COLUMN Suspendida INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Factura ADD COLUMN Observaciones TEXT;
ALTER TABLE Factura ADD COLUMN IDFacturaAnulada INTEGER;
ALTER TABLE Factura ADD COLUMN TipoRegistroImpositivo TEXT;
ALTER TABLE Factura ADD COLUMN NumeroRegistroImpositivo TEXT;
ALTER TABLE Factura ADD COLUMN RazonSocial TEXT;
ALTER TABLE Factura ADD COLUMN DireccionImpositiva TEXT;
ALTER TABLE FacturaLinea ADD COLUMN TextoLinea TEXT;

-- The shipment of a sale: Etiquetas is the address of its shipping label.
CREATE TABLE EnvioVenta (
    IDEnvioVenta INTEGER PRIMARY KEY,
    IDFactura INTEGER NOT NULL,
    Etiquetas TEXT
);
CREATE INDEX IX_EnvioVenta_IDFactura ON EnvioVenta (IDFactura);

-- The log of the e-commerce orders: one entry each time an order (IdOrden, the shop's number) was
-- processed, with its state then (Estado: A_FACTURAR, FACTURADA or INCIDENCIA), its invoice
-- (IdDocumento) and shipping label (Etiqueta). The order's state is that of its latest entry.
CREATE TABLE LogOrdenECommerce (
    IDLogOrdenECommerce INTEGER PRIMARY KEY,
    IdOrden TEXT NOT NULL,
    IdDocumento INTEGER,
    LogDate TEXT NOT NULL,
    Estado TEXT,
    EstadoOms TEXT,
    Interfaz TEXT,
    IntegracionExterna TEXT,
    DataAreaId TEXT,
    WebOrigen TEXT,
    Alias TEXT,
    Etiqueta TEXT,
    Mensaje TEXT
);
CREATE INDEX IX_LogOrdenECommerce_IdOrden ON LogOrdenECommerce (IdOrden, LogDate);

INSERT INTO Parametro (Codigo, Descripcion, ValorPorDefecto) VALUES
    ('TIPO_DOCUMENTO_FACTURA_WEB', 'Tipo de documento de las facturas de las órdenes web', NULL),
    ('URL_API_COLECTORES', 'Dirección de la API de colectores que da las etiquetas de envío', NULL),
    ('URL_TOKEN_ETIQUETAS_ML', 'Dirección que da el token para las etiquetas de MercadoLibre', NULL),
    ('WS_CLIENT_CODE', 'Código de cliente ante los servicios de e-commerce', NULL);

-- The saved layouts of a screen's main grid (CasoUso: the screen's type name; IDUsuario NULL: public).
CREATE TABLE CasoUsoGridView (
    IDCasoUsoGridView INTEGER PRIMARY KEY,
    Nombre TEXT,
    CasoUso TEXT NOT NULL,
    IDUsuario INTEGER,
    Layout TEXT
);

-- Clientes, RMA, eFactura, Misc
-- Retail customers (ClienteFinalRetail) and employees (Empleado): identity document type, tax
-- condition, birth date, sex (Sexo), audit; wholesale customers (ClienteMayorista): accounting
-- number, credit currency, seller (IDVendedor, an employee), web password, price list.
ALTER TABLE Cliente ADD COLUMN IDTipoDocIdentidad INTEGER;
ALTER TABLE Cliente ADD COLUMN CondicionIVA INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Cliente ADD COLUMN FechaNacimiento TEXT;
ALTER TABLE Cliente ADD COLUMN Sexo INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Cliente ADD COLUMN LlamarCadaDias INTEGER;
ALTER TABLE Cliente ADD COLUMN FBIDPropietario TEXT;
ALTER TABLE Cliente ADD COLUMN TWIDPropietario TEXT;
ALTER TABLE Cliente ADD COLUMN Creacion TEXT;
ALTER TABLE Cliente ADD COLUMN Modificacion TEXT;
ALTER TABLE Cliente ADD COLUMN UsrCreacion INTEGER NOT NULL DEFAULT 0;
ALTER TABLE Cliente ADD COLUMN UsrModificacion INTEGER;
ALTER TABLE Cliente ADD COLUMN NroClienteContabilidad TEXT;
ALTER TABLE Cliente ADD COLUMN IDCreditoMoneda INTEGER;
ALTER TABLE Cliente ADD COLUMN CantMaxMostrarStock REAL;
ALTER TABLE Cliente ADD COLUMN Password TEXT;
ALTER TABLE Cliente ADD COLUMN IDVendedor INTEGER;
ALTER TABLE Cliente ADD COLUMN IDListaPrecio INTEGER;
ALTER TABLE Cliente ADD COLUMN EsVendedorMayorista INTEGER NOT NULL DEFAULT 0;

CREATE TABLE TipoDocumentoIdentidad (
    IDTipoDocumentoIdentidad INTEGER PRIMARY KEY,
    Nombre TEXT,
    Mascara TEXT
);

CREATE TABLE TerminoPago (
    IDTerminoPago INTEGER PRIMARY KEY,
    Nombre TEXT,
    Dato4 TEXT
);

-- The addresses of a retail customer or employee.
CREATE TABLE Cliente_Direcciones (
    IDCliente INTEGER NOT NULL,
    IDDireccion INTEGER NOT NULL
);
CREATE INDEX IX_Cliente_Direcciones_IDCliente ON Cliente_Direcciones (IDCliente);

-- The kind of a wholesale customer's address (TipoDireccion).
ALTER TABLE DatosEmpresaDireccion ADD COLUMN TipoDireccion INTEGER NOT NULL DEFAULT 0;

-- Accounts of customers in outside systems (social networks).
CREATE TABLE SistemaExterno (
    IDSistemaExterno INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE CuentaCliente (
    IDCuentaCliente INTEGER PRIMARY KEY,
    IDCliente INTEGER NOT NULL,
    IDSistemaExterno INTEGER NOT NULL,
    IdentificadorExterno TEXT,
    NombreExterno TEXT
);
CREATE INDEX IX_CuentaCliente_IDCliente ON CuentaCliente (IDCliente);

-- Loyalty: a customer's card of a type with its number and points; every change of the points
-- is a MovimientoFidelizacion (Manual when made by hand).
CREATE TABLE TarjetaFidelizacion (
    IDTarjetaFidelizacion INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE FidelizacionCliente (
    IDFidelizacionCliente INTEGER PRIMARY KEY,
    IDClienteRetail INTEGER NOT NULL,
    IDTarjetaFidelizacion INTEGER NOT NULL,
    Numero INTEGER NOT NULL,
    Puntos REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_FidelizacionCliente_IDClienteRetail ON FidelizacionCliente (IDClienteRetail);

CREATE TABLE MovimientoFidelizacion (
    IDMovimientoFidelizacion INTEGER PRIMARY KEY,
    IDFidelizacionCliente INTEGER NOT NULL,
    Fecha TEXT NOT NULL,
    Puntos REAL NOT NULL,
    Descripcion TEXT,
    Manual INTEGER NOT NULL DEFAULT 0,
    IDUsuario INTEGER
);
CREATE INDEX IX_MovimientoFidelizacion_IDFidelizacionCliente ON MovimientoFidelizacion (IDFidelizacionCliente);

-- Discount coupons mailed to customers: MailEnviado is the address it is (or was last) sent to,
-- FechaEnvio when it was, FechaUso when it was redeemed.
CREATE TABLE CuponPromo (
    IDCuponPromo INTEGER PRIMARY KEY,
    IDCliente INTEGER NOT NULL,
    Codigo TEXT,
    MailEnviado TEXT,
    FechaEmision TEXT NOT NULL,
    FechaEnvio TEXT,
    FechaUso TEXT
);
CREATE INDEX IX_CuponPromo_IDCliente ON CuponPromo (IDCliente);

-- Subjects (events) recorded for customers.
CREATE TABLE TipoAsuntoCliente (
    IDTipoAsuntoCliente INTEGER PRIMARY KEY,
    Nombre TEXT
);

CREATE TABLE AsuntoCliente (
    IDAsuntoCliente INTEGER PRIMARY KEY,
    IDTipoAsuntoCliente INTEGER NOT NULL,
    IDCliente INTEGER NOT NULL,
    Comentarios TEXT,
    Vigencia TEXT
);
CREATE INDEX IX_AsuntoCliente_IDCliente ON AsuntoCliente (IDCliente);

-- Employee types whose employees clock in and out.
ALTER TABLE TipoEmpleado ADD COLUMN HabilitadoControlHorario INTEGER NOT NULL DEFAULT 0;

-- Received e-invoices (CFE) as the tax authority's interface leaves them, with their lines
-- (DETIndFact: 1 exempt, 2 minimum VAT, 3 basic VAT, 6 not billable; DETCodItem the supplier's
-- code of the item); IDFacturaCompra is the purchase invoice it was imported as.
CREATE TABLE EFactura (
    IDEFactura INTEGER PRIMARY KEY,
    FEIDDocTipoCFE INTEGER NOT NULL,
    FEIDDocSerie TEXT,
    FEIDDocNro INTEGER,
    FEIDDocFchEmis TEXT NOT NULL,
    FEIDDocFmaPago INTEGER NOT NULL DEFAULT 1,
    FEEMIRUCEmisor INTEGER NOT NULL,
    FEEMIRznSoc TEXT,
    FEEMIDomFiscal TEXT,
    FETOTTpoMoneda TEXT,
    FETOTMntTotal REAL NOT NULL DEFAULT 0,
    FETOTMntTotRetenido REAL NOT NULL DEFAULT 0,
    FEAdenda TEXT,
    IDFacturaCompra INTEGER
);
CREATE INDEX IX_EFactura_FEIDDocFchEmis ON EFactura (FEIDDocFchEmis);

CREATE TABLE EFacturaDetalle (
    IDEFacturaDetalle INTEGER PRIMARY KEY,
    IDEFactura INTEGER NOT NULL,
    DETNroLinDet INTEGER,
    DETCodItem TEXT,
    DETNomItem TEXT,
    DETCantidad REAL,
    DETIndFact INTEGER,
    DETPrecioUnitario REAL NOT NULL DEFAULT 0,
    DETDescuentoMonto REAL NOT NULL DEFAULT 0
);
CREATE INDEX IX_EFacturaDetalle_IDEFactura ON EFacturaDetalle (IDEFactura);

-- The SKU a supplier's item (its code, else its name) was imported as.
CREATE TABLE MapeoCodigoProveedor (
    IDMapeoCodigoProveedor INTEGER PRIMARY KEY,
    IDProveedor INTEGER NOT NULL,
    CodigoProveedor TEXT NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL
);
CREATE INDEX IX_MapeoCodigoProveedor_IDProveedor ON MapeoCodigoProveedor (IDProveedor, CodigoProveedor);

CREATE TABLE FacturaCompra (
    IDFacturaCompra INTEGER PRIMARY KEY,
    IDTipoDocumento INTEGER NOT NULL,
    IDEmpresa INTEGER,
    IDSucursal INTEGER NOT NULL,
    IDPOS INTEGER,
    IDProveedor INTEGER NOT NULL,
    IDEFactura INTEGER,
    Fecha TEXT NOT NULL,
    Serie TEXT,
    Numero INTEGER,
    Moneda TEXT,
    Total REAL NOT NULL DEFAULT 0,
    Observaciones TEXT,
    OrdenDeCompra TEXT,
    IDTerminoPago INTEGER,
    IDTipoMedioPago INTEGER,
    FechaCreacion TEXT,
    IDUsuario INTEGER
);

-- IDSucursalCentroCostos: the branch whose cost centre the line is charged to.
CREATE TABLE FacturaCompraLinea (
    IDFacturaCompraLinea INTEGER PRIMARY KEY,
    IDFacturaCompra INTEGER NOT NULL,
    IDEFacturaDetalle INTEGER,
    IDSKUEmpresa INTEGER NOT NULL,
    Descripcion TEXT,
    Cantidad REAL NOT NULL,
    PrecioUnitario REAL NOT NULL DEFAULT 0,
    TasaIVA REAL,
    IDSucursalCentroCostos INTEGER
);
CREATE INDEX IX_FacturaCompraLinea_IDFacturaCompra ON FacturaCompraLinea (IDFacturaCompra);

-- A supplier's legal name and company data (addresses).
ALTER TABLE Proveedor ADD COLUMN RazonSocial TEXT;
ALTER TABLE Proveedor ADD COLUMN IDDatosEmpresa INTEGER;

-- The means of payment a branch enables (all of them when it lists none).
CREATE TABLE TipoMedioPagoSucursal (
    IDTipoMedioPagoSucursal INTEGER PRIMARY KEY,
    IDSucursal INTEGER NOT NULL,
    IDTipoMedioPago INTEGER NOT NULL,
    Habilitado INTEGER NOT NULL DEFAULT 1
);

-- Cash: the moves of a register besides the sales (deposits, withdrawals, expenses), Monto
-- signed, Cotizacion to the local currency; VW_Movimientos_Caja adds to them the payments of the
-- sales made in the register's sessions (their IDs offset by 1000000000, their Cotizacion the
-- interbank rate of the sale's date).
CREATE TABLE MovimientoCaja (
    IDMovimientoCaja INTEGER PRIMARY KEY,
    IDCaja INTEGER NOT NULL,
    Fecha TEXT NOT NULL,
    Descripcion TEXT,
    IDMoneda INTEGER,
    IDTipoMedioPago INTEGER,
    Monto REAL NOT NULL,
    Cotizacion REAL NOT NULL DEFAULT 1,
    IDUsuario INTEGER
);
CREATE INDEX IX_MovimientoCaja_IDCaja ON MovimientoCaja (IDCaja, Fecha);

CREATE VIEW VW_Movimientos_Caja AS
    SELECT mc.IDMovimientoCaja AS ID_Movimiento_Caja, mc.Fecha AS Fecha_Hora, mc.Descripcion, m.Codigo AS Moneda, mc.Monto, mc.Cotizacion,
        mc.IDCaja, c.IDSucursal, mc.IDMoneda, mc.IDTipoMedioPago, mc.IDUsuario
    FROM MovimientoCaja mc JOIN Caja c ON c.IDCaja = mc.IDCaja LEFT JOIN Moneda m ON m.IDMoneda = mc.IDMoneda
    UNION ALL
    SELECT 1000000000 + fmp.IDFacturaMedioPago, f.Fecha, 'Venta ' || f.IDFactura, m.Codigo, fmp.Importe,
        CASE WHEN fmp.IDMoneda IS NULL OR fmp.IDMoneda IS e.IDMonedaLocal THEN 1 ELSE coalesce((SELECT ci.Cotizacion FROM CotizacionInterbancaria ci
            WHERE ci.IDMoneda = fmp.IDMoneda AND ci.Fecha <= f.Fecha ORDER BY ci.Fecha DESC, ci.IDCotizacionInterbancaria DESC LIMIT 1), 1) END,
        a.IDCaja, c.IDSucursal, fmp.IDMoneda, fmp.IDTipoMedioPago, a.IDUsuario
    FROM FacturaMedioPago fmp JOIN Factura f ON f.IDFactura = fmp.IDFactura JOIN ArqueoCaja a ON a.IDArqueoCaja = f.IDArqueoCaja
        JOIN Caja c ON c.IDCaja = a.IDCaja LEFT JOIN Moneda m ON m.IDMoneda = fmp.IDMoneda
        LEFT JOIN Sucursal s ON s.IDSucursal = c.IDSucursal LEFT JOIN Empresa e ON e.IDEmpresa = s.IDEmpresa
    WHERE f.Anulada = 0;

-- Gift cards: Referencia is what is printed on the card; Estado an EstadoVale (0 Vigente).
CREATE TABLE Vale (
    IDVale INTEGER PRIMARY KEY,
    Referencia TEXT NOT NULL,
    IDEmpresa INTEGER,
    Estado INTEGER NOT NULL DEFAULT 0,
    FechaVencimiento TEXT
);
CREATE INDEX IX_Vale_Referencia ON Vale (Referencia COLLATE NOCASE);

ALTER TABLE Banco ADD COLUMN Borrado INTEGER NOT NULL DEFAULT 0;

-- The point of sale a (suspended) invoice belongs to.
ALTER TABLE Factura ADD COLUMN IDPOS INTEGER;

-- The return order (of the RMA service) whose spare parts a write-off delivery note took.
ALTER TABLE Remito ADD COLUMN IDRma INTEGER;

-- The units of an order line cancelled (by product) instead of served.
ALTER TABLE PedidoSKU ADD COLUMN CantidadCancelada REAL NOT NULL DEFAULT 0;

-- Messages from a branch to a user, an area, a branch or the whole company (TipoDestinatario: a TipoDestinatarioMensaje).
CREATE TABLE NotificacionMensaje (
    IDNotificacionMensaje INTEGER PRIMARY KEY,
    TipoDestinatario INTEGER NOT NULL,
    Titulo TEXT NOT NULL,
    Mensaje TEXT NOT NULL,
    IDEmpresa INTEGER NOT NULL,
    IDSucursalOrigen INTEGER NOT NULL,
    IDSucursalDestino INTEGER,
    IDUsuarioDestino INTEGER,
    IDArea INTEGER,
    FechaLimite TEXT,
    Fecha TEXT NOT NULL,
    IDUsuario INTEGER
);

-- Files attached to documents (IDDocumento of an entity of IDTipoEntidad), kept in the file
-- store as Ruta; TipoEntidad names the kinds of entity.
CREATE TABLE TipoEntidad (
    IDTipoEntidad INTEGER PRIMARY KEY,
    Nombre TEXT NOT NULL
);
INSERT INTO TipoEntidad (IDTipoEntidad, Nombre) VALUES (1, 'ClienteFinalRetail'), (2, 'Remito');

CREATE TABLE Archivo (
    IDArchivo INTEGER PRIMARY KEY,
    IDTipoEntidad INTEGER NOT NULL,
    IDDocumento INTEGER NOT NULL,
    Nombre TEXT NOT NULL,
    Descripcion TEXT,
    Ruta TEXT NOT NULL,
    FechaCreacion TEXT,
    UsrCreacion INTEGER NOT NULL DEFAULT 0,
    Borrado INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Archivo_Documento ON Archivo (IDTipoEntidad, IDDocumento);

INSERT INTO Parametro (Codigo, Descripcion, ValorPorDefecto) VALUES
    ('URL_API_REDES_SOCIALES', 'Dirección de la API de usuarios de la red social', NULL),
    ('URL_API_RMA', 'Dirección del servicio de RMA (devoluciones)', NULL);

-- Pantallas
-- The units counted of each SKU in an inventory; its expected units are its warehouse's stock
-- when the count started (FechaInicio), read from MovimientoStock.
CREATE TABLE InventarioSKU (
    IDInventarioSKU INTEGER PRIMARY KEY,
    IDInventario INTEGER NOT NULL,
    IDSKUEmpresa INTEGER NOT NULL,
    CantidadContada REAL NOT NULL DEFAULT 0
);
CREATE UNIQUE INDEX UX_InventarioSKU ON InventarioSKU (IDInventario, IDSKUEmpresa);

-- Receipts: of a sale from a customer (its TipoDocumento's Tipo is RECIBO) or of a purchase to a
-- supplier (RECIBO_COMPRA), for Importe in the currency; IDArqueoCaja is the register session (its
-- opening count) it was made in.
CREATE TABLE Recibo (
    IDRecibo INTEGER PRIMARY KEY,
    IDTipoDocumento INTEGER,
    Serie TEXT,
    Numero INTEGER NOT NULL DEFAULT 0,
    Fecha TEXT NOT NULL,
    IDCliente INTEGER,
    IDProveedor INTEGER,
    IDMoneda INTEGER,
    Importe REAL NOT NULL DEFAULT 0,
    IDArqueoCaja INTEGER,
    Anulado INTEGER NOT NULL DEFAULT 0,
    Observaciones TEXT
);
CREATE INDEX IX_Recibo_IDCliente ON Recibo (IDCliente);
CREATE INDEX IX_Recibo_IDProveedor ON Recibo (IDProveedor);
CREATE INDEX IX_Recibo_IDArqueoCaja ON Recibo (IDArqueoCaja);
