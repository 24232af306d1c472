using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Pantallas;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The calls of the screens and windows that the shared screens open: the
    /// authorization window, the purchase orders, the inventory count, the images, the receipts,
    /// the purchase invoices, the means of payment of a register session and the account statement.
    /// </summary>
    public partial class CommonFacade
    {
        #region Authorizations

        /// <summary>
        /// Whether the user may authorize an action on the entity: it is active, holds one of the
        /// functions (when any is given) over a scope the entity falls in, and one of the roles
        /// (when any is given). With neither, any active user may.
        /// </summary>
        public bool PuedeAutorizar(EntityID<Usuario> usuario, ISTEntity entidad, List<string> funciones, List<EntityID<Rol>> roles, QueryHelper queryHelper = null)
        {
            if (usuario == null)
                throw new ErrorDeProgramacionException("Falta el usuario que autoriza.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                var activo = ctx.Escalar("SELECT Activo FROM Usuario WHERE IDUsuario = @id", new { id = usuario.ID });
                if (activo == null || Convert.ToInt64(activo) == 0)
                    return false;
                if (funciones != null && funciones.Count > 0)
                {
                    var permisos = GetPermisosUsuario(usuario.ID, queryHelper);
                    if (!funciones.Any(f => UsuarioTienePermiso(f, entidad, permisos)))
                        return false;
                }
                return roles == null || roles.Count == 0 || UsuarioTieneAlgunoDeLosRoles(usuario, roles, entidad, queryHelper);
            }
        }

        #endregion

        #region Ledger of a SKU

        /// <summary>
        /// The ledger of a SKU in a warehouse (in every warehouse when none is given): its stock
        /// at the date and its moves from then on, oldest first, each with the stock before and
        /// after it.
        /// </summary>
        public MayorProductoDatos GetMayorProducto(EntityID<SKUEmpresa> sku, EntityID<Deposito> deposito, DateTime fechaDesde, QueryHelper queryHelper = null)
        {
            if (sku == null)
                throw new ErrorDeProgramacionException("Falta el artículo del mayor.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                f.Y("IDSKUEmpresa = " + f.Param(sku.ID));
                f.Y("Fecha < " + f.Param(fechaDesde));
                if (deposito != null)
                    f.Y("IDDeposito = " + f.Param(deposito.ID));
                double stock = Convert.ToDouble(ctx.Escalar($"SELECT coalesce(sum(Cantidad), 0) FROM MovimientoStock WHERE {f.Where}", f.Parametros));
                var mayor = new MayorProductoDatos { StockAnterior = stock, Movimientos = new List<LineaMayorProducto>() };
                foreach (var m in GetAllMovimientosDeStock(sku, false, null, deposito, fechaDesde, null, null, false, queryHelper))
                {
                    var linea = new LineaMayorProducto
                    {
                        ID = m.ID,
                        IDSKUEmpresa = m.IDSKUEmpresa,
                        Fecha = m.Fecha,
                        Cantidad = m.Cantidad,
                        TipoMovimiento = m.TipoMovimiento,
                        Deposito = m.Deposito,
                        Documento = m.Documento,
                        Comentarios = m.Comentarios,
                        StockAnterior = stock,
                    };
                    stock += m.Cantidad;
                    linea.Stock = stock;
                    mayor.Movimientos.Add(linea);
                }
                return mayor;
            }
        }

        #endregion

        #region Import folders

        /// <summary>
        /// Saves an import folder: its number is required and not another folder's; its state is
        /// 'Abierta' or 'Cerrada'. Closing it dates its closing (today, when not given); opening it
        /// again clears that date.
        /// </summary>
        public void SaveCarpetaImportacion(CarpetaImportacion carpeta, QueryHelper queryHelper = null)
        {
            if (carpeta == null)
                throw new ErrorDeProgramacionException("No hay carpeta de importación para guardar.");
            if (string.IsNullOrWhiteSpace(carpeta.NumeroCarpeta))
                throw new BusinessException("Debe indicar el número de la carpeta.");
            if (string.IsNullOrWhiteSpace(carpeta.Estado))
                carpeta.Estado = "Abierta";
            if (carpeta.Estado != "Abierta" && carpeta.Estado != "Cerrada")
                throw new BusinessException($"El estado {carpeta.Estado} no es válido para una carpeta.");
            carpeta.NumeroCarpeta = carpeta.NumeroCarpeta.Trim();
            using (var ctx = AbrirContexto(queryHelper))
            {
                if (ctx.Escalar("SELECT 1 FROM CarpetaImportacion WHERE NumeroCarpeta = @numero COLLATE NOCASE AND IDCarpetaImportacion <> @id",
                        new { numero = carpeta.NumeroCarpeta, id = carpeta.ID }) != null)
                    throw new BusinessException($"Ya existe la carpeta {carpeta.NumeroCarpeta}.");
                if (carpeta.FechaApertura == default(DateTime))
                    carpeta.FechaApertura = DateTime.Today;
                if (carpeta.Estado == "Cerrada" && !carpeta.FechaCierre.HasValue)
                    carpeta.FechaCierre = DateTime.Today;
                if (carpeta.Estado == "Abierta")
                    carpeta.FechaCierre = null;
                ctx.Guardar(carpeta);
            }
        }

        #endregion

        #region Purchase orders

        /// <summary>
        /// The purchase orders whose number is between the two given (each bound optional), of
        /// the supplier when given, newest first, with their lines, their units and the units
        /// received (those of the deliveries already received); with soloPendientes only those
        /// with units still to receive.
        /// </summary>
        public List<OrdenSelectionData> GetOrdenesByFilter(long? numeroDesde, long? numeroHasta, EntityID<Proveedor> proveedor, bool soloPendientes, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            if (numeroDesde.HasValue)
                f.Y("o.IDOrden >= " + f.Param(numeroDesde.Value));
            if (numeroHasta.HasValue)
                f.Y("o.IDOrden <= " + f.Param(numeroHasta.Value));
            if (proveedor != null)
                f.Y("o.IDProveedor = " + f.Param(proveedor.ID));
            using (var ctx = AbrirContexto(queryHelper))
            {
                var ordenes = LectorFilas.Leer<OrdenSelectionData>(ctx, $@"SELECT o.IDOrden AS ID, o.Fecha, p.Nombre AS Proveedor, s.Nombre AS SucursalRecepcion,
                        (SELECT coalesce(sum(os.Cantidad), 0) FROM OrdenSKU os WHERE os.IDOrden = o.IDOrden) AS Cantidad,
                        (SELECT coalesce(sum(es.CantEntregada), 0) FROM OrdenEntregaParcialSKU es
                            JOIN OrdenEntregaParcial e ON e.IDOrdenEntregaParcial = es.IDEntregaParcial
                            WHERE e.IDOrden = o.IDOrden AND e.FechaRecepcion IS NOT NULL) AS Recibido
                    FROM Orden o LEFT JOIN Proveedor p ON p.IDProveedor = o.IDProveedor LEFT JOIN Sucursal s ON s.IDSucursal = o.IDSucursalRecepcion
                    WHERE {f.Where} ORDER BY o.IDOrden DESC", f.Parametros)
                    .Where(x => !soloPendientes || x.Pendiente > 0)
                    .ToList();
                var lineas = new FiltroSql();
                var porOrden = LectorFilas.Leer<LineaOrden>(ctx, $"SELECT IDOrden, IDSKUEmpresa, Cantidad FROM OrdenSKU WHERE IDOrden IN ({lineas.Lista(ordenes.Select(x => x.ID))}) ORDER BY IDOrdenSKU", lineas.Parametros)
                    .ToLookup(x => x.IDOrden);
                foreach (var orden in ordenes)
                    orden.Lineas = porOrden[orden.ID].Select(x => new OrdenSelectionData.OrdenLineaSelectionData { IDSKUEmpresa = x.IDSKUEmpresa, Cantidad = x.Cantidad }).ToList();
                return ordenes;
            }
        }

        private class LineaOrden
        {
            public long IDOrden { get; set; }
            public long IDSKUEmpresa { get; set; }
            public double Cantidad { get; set; }
        }

        #endregion

        #region Inventory count

        /// <summary>
        /// The lines of an inventory count: every SKU counted, or with stock in the inventory's
        /// warehouse when the count started, with that stock (CantidadTeorica) and the units
        /// counted (0 when not counted), by code.
        /// </summary>
        public List<InventarioSKUSelectionData> GetLineasInventario(EntityID<Inventario> inventario, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                long idDeposito;
                DateTime fechaInicio;
                using (var cmd = ctx.Comando("SELECT IDDeposito, FechaInicio FROM Inventario WHERE IDInventario = @id", new { id = inventario.ID }))
                using (var r = cmd.ExecuteReader())
                {
                    if (!r.Read())
                        throw new EntityNotFoundException(typeof(Inventario), inventario.ID);
                    idDeposito = r.GetInt64(0);
                    fechaInicio = (DateTime)ConversorValores.Leer(r.GetValue(1), typeof(DateTime));
                }
                return LectorFilas.Leer<InventarioSKUSelectionData>(ctx, @"SELECT se.IDSKUEmpresa AS ID, se.IDSKUEmpresa, cb.CodigoBarras AS CodigoSKU, s.Nombre,
                        coalesce((SELECT sum(m.Cantidad) FROM MovimientoStock m
                            WHERE m.IDSKUEmpresa = se.IDSKUEmpresa AND m.IDDeposito = @deposito AND m.Fecha <= @fecha), 0) AS CantidadTeorica,
                        coalesce((SELECT i.CantidadContada FROM InventarioSKU i WHERE i.IDSKUEmpresa = se.IDSKUEmpresa AND i.IDInventario = @inventario), 0) AS CantidadContada
                    FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU LEFT JOIN CodigoBarra cb ON cb.IDCodigoBarra = se.IDCodigoInterno
                    WHERE se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM InventarioSKU WHERE IDInventario = @inventario)
                        OR se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM MovimientoStock WHERE IDDeposito = @deposito AND Fecha <= @fecha
                            GROUP BY IDSKUEmpresa HAVING sum(Cantidad) <> 0)
                    ORDER BY cb.CodigoBarras, se.IDSKUEmpresa", new { inventario = inventario.ID, deposito = idDeposito, fecha = fechaInicio });
            }
        }

        /// <summary>
        /// Saves the units counted of each line of an inventory that is not regularised yet; a
        /// count is never negative.
        /// </summary>
        public void SaveConteoInventario(EntityID<Inventario> inventario, List<InventarioSKUSelectionData> lineas, QueryHelper queryHelper = null)
        {
            lineas = lineas ?? new List<InventarioSKUSelectionData>();
            if (lineas.Any(x => x.CantidadContada < 0))
                throw new BusinessException("La cantidad contada no puede ser negativa.");
            using (var ctx = AbrirContexto(queryHelper))
            {
                var regularizado = ctx.Escalar("SELECT FechaRegularizacion IS NOT NULL FROM Inventario WHERE IDInventario = @id", new { id = inventario.ID })
                    ?? throw new EntityNotFoundException(typeof(Inventario), inventario.ID);
                if (Convert.ToInt64(regularizado) != 0)
                    throw new BusinessException("El inventario ya fue regularizado.");
                ctx.EnTransaccion(() =>
                {
                    foreach (var l in lineas)
                        ctx.Ejecutar(@"INSERT INTO InventarioSKU (IDInventario, IDSKUEmpresa, CantidadContada) VALUES (@inventario, @sku, @cantidad)
                            ON CONFLICT (IDInventario, IDSKUEmpresa) DO UPDATE SET CantidadContada = excluded.CantidadContada",
                            new { inventario = inventario.ID, sku = l.IDSKUEmpresa, cantidad = l.CantidadContada });
                });
            }
        }

        #endregion

        #region Images

        /// <summary>The images with their thumbnails, newest first.</summary>
        public List<ImagenSelectionData> GetImagenes(QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<ImagenSelectionData>(ctx, "SELECT IDImagen AS ID, Thumbnail FROM Imagen ORDER BY IDImagen DESC");
        }

        /// <summary>Stores a new image with its thumbnail; its row.</summary>
        public ImagenSelectionData AgregarImagen(byte[] imagen, byte[] thumbnail, QueryHelper queryHelper = null)
        {
            if (imagen == null || imagen.Length == 0)
                throw new BusinessException("La imagen está vacía.");
            var nueva = new Imagen { Img = imagen, Thumbnail = thumbnail };
            SaveObject(nueva, queryHelper);
            return new ImagenSelectionData { ID = nueva.ID, Thumbnail = thumbnail };
        }

        #endregion

        #region Receipts and purchase invoices

        private const string NombreCliente = "CASE WHEN {0}.IDCliente IS NULL THEN NULL ELSE trim(coalesce({0}.Nombre, '') || ' ' || coalesce({0}.Apellido, '')) END";

        /// <summary>
        /// The receipts of sales (or of purchases, with compras) made in the register session
        /// (given by its opening count) when given, between the days (both whole) when given,
        /// the annulled ones only with incluirAnulados; newest first.
        /// </summary>
        public List<ReciboSelectionData> GetRecibosByFilter(bool compras, EntityID<ArqueoCaja> arqueo, DateTime? fechaDesde, DateTime? fechaHasta, bool incluirAnulados,
            QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            f.Y("td.Tipo = " + f.Param(compras ? TipoDoc.RECIBO_COMPRA : TipoDoc.RECIBO));
            if (arqueo != null)
                f.Y("r.IDArqueoCaja = " + f.Param(arqueo.ID));
            if (fechaDesde.HasValue)
                f.Y("r.Fecha >= " + f.Param(fechaDesde.Value.Date));
            if (fechaHasta.HasValue)
                f.Y("r.Fecha < " + f.Param(fechaHasta.Value.Date.AddDays(1)));
            f.YSi(!incluirAnulados, "r.Anulado = 0");
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<ReciboSelectionData>(ctx, $@"SELECT r.IDRecibo AS ID, td.Nombre AS TipoDocumento, r.Serie, r.Numero, r.Fecha,
                        coalesce({string.Format(NombreCliente, "c")}, p.Nombre) AS Cliente, m.Codigo AS Moneda, r.Importe, r.Anulado, r.Observaciones
                    FROM Recibo r JOIN TipoDocumento td ON td.IDTipoDocumento = r.IDTipoDocumento
                        LEFT JOIN Cliente c ON c.IDCliente = r.IDCliente LEFT JOIN Proveedor p ON p.IDProveedor = r.IDProveedor
                        LEFT JOIN Moneda m ON m.IDMoneda = r.IDMoneda
                    WHERE {f.Where} ORDER BY r.Fecha DESC, r.IDRecibo DESC", f.Parametros);
        }

        private const string SqlFacturasCompra = @"SELECT fc.IDFacturaCompra AS ID, fc.Fecha, fc.Serie, fc.Numero, p.Nombre AS Proveedor, fc.Moneda, fc.Total
            FROM FacturaCompra fc LEFT JOIN Proveedor p ON p.IDProveedor = fc.IDProveedor";

        /// <summary>
        /// The purchase invoices whose supplier's name holds the text, between the days (both
        /// whole) when given, newest first. With a register session (its opening count), only
        /// those made at a point of sale of its register while it was open.
        /// </summary>
        public List<FacturaCompraSelectionData> GetFacturasCompraByFilter(string proveedor, DateTime? fechaDesde, DateTime? fechaHasta, EntityID<ArqueoCaja> arqueo,
            QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            LectorFilas.YContiene(f, "p.Nombre", proveedor);
            if (fechaDesde.HasValue)
                f.Y("fc.Fecha >= " + f.Param(fechaDesde.Value.Date));
            if (fechaHasta.HasValue)
                f.Y("fc.Fecha < " + f.Param(fechaHasta.Value.Date.AddDays(1)));
            if (arqueo != null)
            {
                var a = f.Param(arqueo.ID);
                f.Y($"fc.IDPOS IN (SELECT IDPOS FROM POS WHERE IDCajaAcumula = (SELECT IDCaja FROM ArqueoCaja WHERE IDArqueoCaja = {a}))");
                f.Y($"fc.Fecha >= (SELECT Fecha FROM ArqueoCaja WHERE IDArqueoCaja = {a})");
                f.Y($"fc.Fecha <= coalesce((SELECT max(Fecha) FROM ArqueoCaja WHERE IDAperturaCaja = {a}), '9999')");
            }
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<FacturaCompraSelectionData>(ctx, $"{SqlFacturasCompra} WHERE {f.Where} ORDER BY fc.Fecha DESC, fc.IDFacturaCompra DESC", f.Parametros);
        }

        #endregion

        #region Register sessions and accounts

        /// <summary>
        /// The payments of the sales (not annulled) made in a register session, given by its
        /// opening count; oldest first.
        /// </summary>
        public List<MedioPagoCaja> GetMediosPagoArqueo(EntityID<ArqueoCaja> apertura, QueryHelper queryHelper = null)
        {
            if (apertura == null)
                throw new ErrorDeProgramacionException("Falta la apertura de caja.");
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<MedioPagoCaja>(ctx, $@"SELECT fmp.IDFacturaMedioPago AS ID, f.IDFactura, f.Fecha, td.Nombre AS TipoDocumento,
                        {string.Format(NombreCliente, "c")} AS Cliente, tmp.Nombre AS TipoMedioPago, m.Codigo AS Moneda, fmp.Importe,
                        fmp.NumeroCheque, b.Nombre AS Banco, fmp.FechaVencimiento
                    FROM FacturaMedioPago fmp JOIN Factura f ON f.IDFactura = fmp.IDFactura
                        LEFT JOIN TipoDocumento td ON td.IDTipoDocumento = f.IDTipoDocumento LEFT JOIN Cliente c ON c.IDCliente = f.IDCliente
                        LEFT JOIN TipoMedioPago tmp ON tmp.IDTipoMedioPago = fmp.IDTipoMedioPago LEFT JOIN Moneda m ON m.IDMoneda = fmp.IDMoneda
                        LEFT JOIN Banco b ON b.IDBanco = fmp.IDBanco
                    WHERE f.IDArqueoCaja = @apertura AND f.Anulada = 0
                    ORDER BY f.Fecha, fmp.IDFacturaMedioPago", new { apertura = apertura.ID });
        }

        /// <summary>
        /// The account statement of a customer: its sales on credit (not cash, not suspended,
        /// neither annulled nor annulling; a return pays instead of owing) and its receipts (not
        /// annulled), oldest first, each with the balance of its currency after it; only those in
        /// the currency when one is given.
        /// </summary>
        public List<MovimientoCuenta> GetEstadoCuentaCliente(EntityID<Cliente> cliente, EntityID<Moneda> moneda = null, QueryHelper queryHelper = null)
        {
            if (cliente == null)
                throw new ErrorDeProgramacionException("Falta el cliente del estado de cuenta.");
            var f = new FiltroSql();
            var c = f.Param(cliente.ID);
            var filtroMoneda = moneda == null ? "" : " AND {0}.IDMoneda = " + f.Param(moneda.ID);
            var sql = $@"SELECT f.Fecha, coalesce(td.Nombre, 'Factura') || ' ' || f.IDFactura AS Documento, m.Codigo AS Moneda,
                    (SELECT coalesce(sum(l.Cantidad * l.PrecioUnitario), 0) FROM FacturaLinea l WHERE l.IDFactura = f.IDFactura) AS Importe, 0 AS EsPago, f.IDFactura AS Orden
                FROM Factura f JOIN TipoDocumento td ON td.IDTipoDocumento = f.IDTipoDocumento LEFT JOIN Moneda m ON m.IDMoneda = f.IDMoneda
                WHERE f.IDCliente = {c} AND td.Tipo = {f.Param(TipoDoc.FACTURA)} AND td.EsContado = 0 AND f.Anulada = 0 AND f.Suspendida = 0
                    AND f.IDFacturaAnulada IS NULL{string.Format(filtroMoneda, "f")}
                UNION ALL
                SELECT r.Fecha, coalesce(td.Nombre, 'Recibo') || ' ' || coalesce(r.Serie || '-', '') || r.Numero, m.Codigo, r.Importe, 1, r.IDRecibo
                FROM Recibo r LEFT JOIN TipoDocumento td ON td.IDTipoDocumento = r.IDTipoDocumento LEFT JOIN Moneda m ON m.IDMoneda = r.IDMoneda
                WHERE r.IDCliente = {c} AND r.Anulado = 0{string.Format(filtroMoneda, "r")}";
            using (var ctx = AbrirContexto(queryHelper))
                return EstadoCuenta(LectorFilas.Leer<DocumentoCuenta>(ctx, sql, f.Parametros));
        }

        /// <summary>
        /// The account statement of a supplier: its purchase invoices (not cash) and the receipts of
        /// what was paid to it (not annulled), oldest first, each with the balance of its currency
        /// after it; only those in the currency when one is given.
        /// </summary>
        public List<MovimientoCuenta> GetEstadoCuentaProveedor(EntityID<Proveedor> proveedor, EntityID<Moneda> moneda = null, QueryHelper queryHelper = null)
        {
            if (proveedor == null)
                throw new ErrorDeProgramacionException("Falta el proveedor del estado de cuenta.");
            var f = new FiltroSql();
            var p = f.Param(proveedor.ID);
            var filtroFactura = "";
            var filtroRecibo = "";
            if (moneda != null)
            {
                var m = f.Param(moneda.ID);
                filtroFactura = $" AND fc.Moneda = (SELECT Codigo FROM Moneda WHERE IDMoneda = {m})";
                filtroRecibo = $" AND r.IDMoneda = {m}";
            }
            var sql = $@"SELECT fc.Fecha, coalesce(td.Nombre, 'Factura de compra') || ' ' || coalesce(fc.Serie || '-', '') || coalesce(fc.Numero, fc.IDFacturaCompra) AS Documento,
                    fc.Moneda, fc.Total AS Importe, 0 AS EsPago, fc.IDFacturaCompra AS Orden
                FROM FacturaCompra fc LEFT JOIN TipoDocumento td ON td.IDTipoDocumento = fc.IDTipoDocumento
                WHERE fc.IDProveedor = {p} AND coalesce(td.EsContado, 0) = 0{filtroFactura}
                UNION ALL
                SELECT r.Fecha, coalesce(td.Nombre, 'Recibo') || ' ' || coalesce(r.Serie || '-', '') || r.Numero, m.Codigo, r.Importe, 1, r.IDRecibo
                FROM Recibo r LEFT JOIN TipoDocumento td ON td.IDTipoDocumento = r.IDTipoDocumento LEFT JOIN Moneda m ON m.IDMoneda = r.IDMoneda
                WHERE r.IDProveedor = {p} AND r.Anulado = 0{filtroRecibo}";
            using (var ctx = AbrirContexto(queryHelper))
                return EstadoCuenta(LectorFilas.Leer<DocumentoCuenta>(ctx, sql, f.Parametros));
        }

        private class DocumentoCuenta
        {
            public DateTime Fecha { get; set; }
            public string Documento { get; set; }
            public string Moneda { get; set; }
            public decimal Importe { get; set; }
            public bool EsPago { get; set; }
            public long Orden { get; set; }
        }

        /// <summary>
        /// A document owes its amount (Debe) and a payment pays it (Haber); a negative amount goes
        /// to the other side. The balance (owed less paid) runs per currency, by date.
        /// </summary>
        private static List<MovimientoCuenta> EstadoCuenta(List<DocumentoCuenta> documentos)
        {
            var saldos = new Dictionary<string, decimal>();
            var movimientos = new List<MovimientoCuenta>();
            foreach (var d in documentos.OrderBy(x => x.Fecha).ThenBy(x => x.EsPago).ThenBy(x => x.Orden))
            {
                var importe = d.EsPago ? -d.Importe : d.Importe;
                var moneda = d.Moneda ?? "";
                var saldo = saldos.GetValue(moneda) + importe;
                saldos[moneda] = saldo;
                movimientos.Add(new MovimientoCuenta
                {
                    Fecha = d.Fecha,
                    Documento = d.Documento,
                    Moneda = d.Moneda,
                    Debe = importe > 0 ? importe : 0,
                    Haber = importe < 0 ? -importe : 0,
                    Saldo = saldo,
                });
            }
            return movimientos;
        }

        #endregion
    }
}
