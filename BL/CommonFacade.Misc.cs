using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MileLio.Common.BL.ParamObjects;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The popups and tools of src/Misc, src/Popups and src/Notificaciones: label printing, order
    /// cancelling by product, gift cards, the cash balance, suspended invoices, messages and banks.
    /// </summary>
    public partial class CommonFacade
    {
        #region Products and labels

        /// <summary>
        /// The session company's product whose internal code is <paramref name="codigo"/> (blanks
        /// and letter case aside), with its product; with soloActivos only an active one.
        /// </summary>
        public ProductoEmpresa GetProductoEmpresaByCodigo(string codigo, bool soloActivos = true, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(codigo))
                return null;
            var where = "IDProducto IN (SELECT IDProducto FROM Producto WHERE CodigoInterno = @codigo COLLATE NOCASE)"
                + (Empresa != null ? " AND IDEmpresa = @empresa" : "") + (soloActivos ? " AND Activo = 1" : "");
            return GetObjects<ProductoEmpresa>(where, new { codigo = codigo.Trim(), empresa = Empresa?.ID ?? 0 }, queryHelper, false, true, x => x.Producto).FirstOrDefault();
        }

        /// <summary>
        /// Cancels what is still pending of the product (by internal code) in the open orders
        /// between branches and/or of customers: each line keeps only the units already served
        /// and records the units cancelled. The number of lines changed.
        /// </summary>
        public int CancelarPedidosProducto(string codigoInterno, bool pedidosSucursales, bool pedidosClientes, QueryHelper queryHelper = null)
        {
            if (!pedidosSucursales && !pedidosClientes)
                throw new BusinessException("Seleccione al menos una de las opciones: Clientes y/o Sucursales", ExceptionType.Warning);
            using (var ctx = AbrirContexto(queryHelper))
            {
                if (ctx.Escalar("SELECT 1 FROM Producto WHERE CodigoInterno = @codigo COLLATE NOCASE", new { codigo = codigoInterno?.Trim() }) == null)
                    throw new BusinessException($"No existe el producto {codigoInterno}.");
                var f = new FiltroSql();
                f.Y($@"ps.IDSKUEmpresa IN (SELECT se.IDSKUEmpresa FROM SKUEmpresa se JOIN SKU s ON s.IDSKU = se.IDSKU
                    JOIN Producto pr ON pr.IDProducto = s.IDProducto WHERE pr.CodigoInterno = {f.Param(codigoInterno.Trim())} COLLATE NOCASE)");
                f.Y("ps.Cantidad > ps.CantidadServida");
                f.Y($"p.Cancelado = 0 AND p.EstadoPedido NOT IN ({f.Lista(new[] { EstadoPedido.Cerrado, EstadoPedido.Recibido, EstadoPedido.Entregado })})");
                if (!pedidosClientes)
                    f.Y("p.IDCliente IS NULL");
                if (!pedidosSucursales)
                    f.Y("p.IDCliente IS NOT NULL");
                if (Empresa != null)
                    f.Y("(p.IDEmpresa IS NULL OR p.IDEmpresa = " + f.Param(Empresa.ID) + ")");
                return ctx.EnTransaccion(() => ctx.Ejecutar($@"UPDATE PedidoSKU SET CantidadCancelada = CantidadCancelada + (Cantidad - CantidadServida), Cantidad = CantidadServida
                    WHERE IDPedidoSKU IN (SELECT ps.IDPedidoSKU FROM PedidoSKU ps JOIN Pedido p ON p.IDPedido = ps.IDPedido WHERE {f.Where})", f.Parametros));
            }
        }

        /// <summary>
        /// Gives each row the sizes in which its company product is sold (its active SKUs'
        /// sizes, in size order), for the labels.
        /// </summary>
        public void LoadTallesDisponiblesToSKUs(List<SKUEmpresaSelectionData> skus, QueryHelper queryHelper = null)
        {
            CargarDisponibles(skus, queryHelper, "t.Nombre", "JOIN Talle t ON t.IDTalle = s.IDTalle", "t.Codigo, t.IDTalle", " ", (sku, valor) => sku.TallesDisponibles = valor);
        }

        /// <summary>Gives each row the variants (its active SKUs' names) of its company product, for the labels.</summary>
        public void LoadVariantesDisponiblesToSKUs(List<SKUEmpresaSelectionData> skus, QueryHelper queryHelper = null)
        {
            CargarDisponibles(skus, queryHelper, "s.Nombre", "", "s.Nombre", " / ", (sku, valor) => sku.VariantesDisponibles = valor);
        }

        private void CargarDisponibles(List<SKUEmpresaSelectionData> skus, QueryHelper queryHelper, string campo, string join, string orden, string separador,
            Action<SKUEmpresaSelectionData, string> asignar)
        {
            if (skus == null || !skus.Any())
                return;
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var valores = new Dictionary<long, List<string>>();
                using (var cmd = ctx.Comando($@"SELECT origen.IDSKUEmpresa, {campo} FROM SKUEmpresa origen
                    JOIN SKUEmpresa se ON se.IDProductoEmpresa = origen.IDProductoEmpresa AND se.EstadoSKU <> {f.Param(EstadoSKU.Inactivo)}
                    JOIN SKU s ON s.IDSKU = se.IDSKU {join}
                    WHERE origen.IDSKUEmpresa IN ({f.Lista(skus.Select(x => x.ID))}) AND {campo} IS NOT NULL
                    ORDER BY origen.IDSKUEmpresa, {orden}", f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        if (!valores.TryGetValue(r.GetInt64(0), out var lista))
                            valores[r.GetInt64(0)] = lista = new List<string>();
                        if (!lista.Contains(r.GetString(1)))
                            lista.Add(r.GetString(1));
                    }
                foreach (var sku in skus)
                    asignar(sku, valores.TryGetValue(sku.ID, out var lista) ? string.Join(separador, lista) : "");
            }
        }

        /// <summary>
        /// The price and the currency's code that an outlet code gives the article of the barcode.
        /// The code is a currency's code of the Moneda table followed by the price, e.g.
        /// "USD 59.90" or "uyu1490,50". Null when the code names no currency, its price is not a
        /// number above 0 or no article has the barcode.
        /// </summary>
        public Tuple<decimal, string> DesencodedCodigoOutlet(string codigoPrecioYMoneda, string codigoBarraArticulo)
        {
            if (string.IsNullOrWhiteSpace(codigoPrecioYMoneda) || string.IsNullOrWhiteSpace(codigoBarraArticulo))
                return null;
            var codigo = codigoPrecioYMoneda.Trim();
            using (var ctx = AbrirContexto(null))
            {
                if (ctx.Escalar("SELECT 1 FROM CodigoBarra WHERE CodigoBarras = @barra COLLATE NOCASE", new { barra = codigoBarraArticulo.Trim() }) == null)
                    return null;
                var moneda = GetObjects<Moneda>("trim(coalesce(Codigo, '')) <> ''", null, null, true, true)
                    .Select(x => x.Codigo.Trim())
                    .Where(x => codigo.StartsWith(x, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(x => x.Length)
                    .FirstOrDefault();
                if (moneda == null)
                    return null;
                var precioTexto = codigo.Substring(moneda.Length).Trim().Replace(',', '.');
                if (!decimal.TryParse(precioTexto, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var precio) || precio <= 0)
                    return null;
                return Tuple.Create(precio, moneda);
            }
        }

        #endregion

        #region Gift cards, banks

        /// <summary>
        /// The gift card of the reference: the card with its state and expiry when it is the
        /// session company's (or any when there is no company), only its state and expiry when it
        /// is another company's; null when there is none.
        /// </summary>
        public SearchValeParam SearchVale(string referencia, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(referencia))
                return null;
            using (var ctx = AbrirContexto(queryHelper))
            {
                var fila = LectorFilas.Leer<ValeFila>(ctx, "SELECT IDVale, IDEmpresa, Estado, FechaVencimiento FROM Vale WHERE Referencia = @ref COLLATE NOCASE",
                    new { @ref = referencia.Trim() }).FirstOrDefault();
                if (fila == null)
                    return null;
                var resultado = new SearchValeParam { EstadoVale = fila.Estado, FechaVencimiento = fila.FechaVencimiento };
                if (Empresa == null || fila.IDEmpresa == null || fila.IDEmpresa == Empresa.ID)
                    resultado.Vale = GetEmptyObjectByID<Vale>(fila.IDVale, queryHelper, true);
                return resultado;
            }
        }

        /// <summary>The banks by name; the deleted ones only with <paramref name="incluirBorrados"/>.</summary>
        public List<Banco> GetBancos(bool incluirBorrados, QueryHelper queryHelper = null)
        {
            return GetObjects<Banco>(incluirBorrados ? null : "Borrado = 0", null, queryHelper, true, false).OrderBy(x => x.Nombre).ToList();
        }

        #endregion

        #region Cash balance

        /// <summary>
        /// The balance of the register, in the means of payment and currency, at the start of
        /// the day <paramref name="fechaDesde"/>: what the last count (opening or closing) before
        /// then found, in the local currency at the interbank rates of the count's date, with the
        /// count's date; 0 at the start of that day when there is none.
        /// </summary>
        public Tuple<decimal, DateTime> GetSaldoInicialCaja(DateTime? fechaDesde, EntityID<TipoMedioPago> tipoMedioPago, EntityID<Moneda> moneda, Caja caja, QueryHelper queryHelper = null)
        {
            if (caja == null)
                throw new BusinessException("Debe seleccionar la caja.");
            var desde = (fechaDesde ?? DateTime.Today).Date;
            using (var ctx = AbrirContexto(queryHelper))
            {
                var arqueo = LectorFilas.Leer<ArqueoFila>(ctx, "SELECT IDArqueoCaja, Fecha FROM ArqueoCaja WHERE IDCaja = @caja AND Fecha <= @desde ORDER BY Fecha DESC, IDArqueoCaja DESC LIMIT 1",
                    new { caja = caja.ID, desde }).FirstOrDefault();
                if (arqueo == null)
                    return Tuple.Create(0m, desde);
                var f = new FiltroSql();
                f.Y("IDArqueoCaja = " + f.Param(arqueo.IDArqueoCaja));
                if (tipoMedioPago != null)
                    f.Y("IDTipoMedioPago = " + f.Param(tipoMedioPago.ID));
                if (moneda != null)
                    f.Y("IDMoneda = " + f.Param(moneda.ID));
                var monto = ctx.Escalar($@"SELECT coalesce(sum(MontoReal * CASE WHEN IDMoneda IS NULL OR IDMoneda IN (SELECT e.IDMonedaLocal FROM Caja c JOIN Sucursal s ON s.IDSucursal = c.IDSucursal
                        JOIN Empresa e ON e.IDEmpresa = s.IDEmpresa WHERE c.IDCaja = {f.Param(caja.ID)}) THEN 1 ELSE coalesce((SELECT ci.Cotizacion FROM CotizacionInterbancaria ci
                        WHERE ci.IDMoneda = ArqueoValorCaja.IDMoneda AND ci.Fecha <= {f.Param(arqueo.Fecha)} ORDER BY ci.Fecha DESC, ci.IDCotizacionInterbancaria DESC LIMIT 1), 1) END), 0)
                    FROM ArqueoValorCaja WHERE {f.Where}", f.Parametros);
                return Tuple.Create(Convert.ToDecimal(monto, CultureInfo.InvariantCulture), arqueo.Fecha);
            }
        }

        /// <summary>
        /// The cash moves (VW_Movimientos_Caja: the register's own moves and the payments of the
        /// sales made in its sessions) from <paramref name="desde"/> up to <paramref name="hasta"/>
        /// (no end when null), of the user, means of payment, currency, branch and register given,
        /// by date.
        /// </summary>
        public List<VW_Movimientos_Caja> GetMovimientosCajaByFilter(DateTime desde, DateTime? hasta, EntityID<Usuario> usuario, EntityID<TipoMedioPago> tipoMedioPago,
            EntityID<Moneda> moneda, EntityID<Sucursal> sucursal, EntityID<Caja> caja, QueryHelper queryHelper = null)
        {
            var f = new FiltroSql();
            f.Y("Fecha_Hora >= " + f.Param(desde));
            if (hasta.HasValue)
                f.Y("Fecha_Hora <= " + f.Param(hasta.Value));
            if (usuario != null)
                f.Y("IDUsuario = " + f.Param(usuario.ID));
            if (tipoMedioPago != null)
                f.Y("IDTipoMedioPago = " + f.Param(tipoMedioPago.ID));
            if (moneda != null)
                f.Y("IDMoneda = " + f.Param(moneda.ID));
            if (sucursal != null)
                f.Y("IDSucursal = " + f.Param(sucursal.ID));
            if (caja != null)
                f.Y("IDCaja = " + f.Param(caja.ID));
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<VW_Movimientos_Caja>(ctx, $@"SELECT ID_Movimiento_Caja, Fecha_Hora, Descripcion, Moneda, Monto, Cotizacion
                    FROM VW_Movimientos_Caja WHERE {f.Where} ORDER BY Fecha_Hora, ID_Movimiento_Caja", f.Parametros);
        }

        #endregion

        #region Suspended invoices and messages

        /// <summary>
        /// Moves the suspended invoice to the branch and point of sale given (each only when not
        /// null; the point of sale must be of the invoice's branch, and without one it keeps its
        /// own only when that is of the branch) and sets its observations.
        /// </summary>
        public void AsignarSucursalPOSFactura(EntityID<Factura> factura, EntityID<Sucursal> sucursal, EntityID<POS> pos, string observaciones, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    var fila = LectorFilas.Leer<FacturaSuspendidaFila>(ctx, "SELECT IDFactura, IDSucursal, Suspendida FROM Factura WHERE IDFactura = @id", new { id = factura.ID }).FirstOrDefault()
                        ?? throw new EntityNotFoundException(typeof(Factura), factura.ID);
                    if (!fila.Suspendida)
                        throw new BusinessException($"La factura {factura.ID} no está suspendida.");
                    var idSucursal = sucursal?.ID ?? fila.IDSucursal;
                    if (sucursal != null && ctx.Escalar("SELECT 1 FROM Sucursal WHERE IDSucursal = @id AND Borrado = 0", new { id = sucursal.ID }) == null)
                        throw new BusinessException($"No existe la sucursal {sucursal.ID}.");
                    if (pos != null && ctx.Escalar("SELECT 1 FROM POS WHERE IDPOS = @pos AND IDSucursal IS @sucursal", new { pos = pos.ID, sucursal = idSucursal }) == null)
                        throw new BusinessException("El POS no es de la sucursal de la factura.");
                    ctx.Ejecutar(@"UPDATE Factura SET IDSucursal = @sucursal, IDPOS = coalesce(@pos, (SELECT IDPOS FROM POS WHERE IDPOS = Factura.IDPOS AND IDSucursal IS @sucursal)),
                        Observaciones = @observaciones WHERE IDFactura = @id", new { sucursal = idSucursal, pos = pos?.ID, observaciones, id = factura.ID });
                });
        }

        /// <summary>
        /// Sends a message from the branch to its addressees: a user, an area, a branch, or the
        /// whole company, with the one that its type names required. The title and text are
        /// required and the deadline, when given, may not be past. The ID of the message.
        /// </summary>
        public long CreateNotificacionMensaje(TipoDestinatarioMensaje tipoDestinatario, string titulo, string mensaje, long idEmpresa, long idSucursalOrigen,
            long? idSucursalDestino, long? idUsuario, long? idArea, DateTime? fechaLimite, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(titulo))
                throw new BusinessException("El mensaje debe tener título.");
            if (string.IsNullOrWhiteSpace(mensaje))
                throw new BusinessException("El mensaje no tiene texto.");
            if (tipoDestinatario == TipoDestinatarioMensaje.Usuario && !idUsuario.HasValue)
                throw new BusinessException("Debe indicar el usuario al que se envía el mensaje.");
            if (tipoDestinatario == TipoDestinatarioMensaje.Area && !idArea.HasValue)
                throw new BusinessException("Debe indicar el área a la que se envía el mensaje.");
            if (tipoDestinatario == TipoDestinatarioMensaje.Sucursal && !idSucursalDestino.HasValue)
                throw new BusinessException("Debe indicar la sucursal a la que se envía el mensaje.");
            if (fechaLimite.HasValue && fechaLimite.Value.Date < DateTime.Today)
                throw new BusinessException("La fecha límite ya pasó.");
            using (var ctx = AbrirContexto(queryHelper))
                return ctx.EnTransaccion(() =>
                {
                    ctx.Ejecutar(@"INSERT INTO NotificacionMensaje (TipoDestinatario, Titulo, Mensaje, IDEmpresa, IDSucursalOrigen, IDSucursalDestino, IDUsuarioDestino, IDArea,
                            FechaLimite, Fecha, IDUsuario)
                        VALUES (@tipoDestinatario, @titulo, @mensaje, @idEmpresa, @idSucursalOrigen, @idSucursalDestino, @idUsuario, @idArea, @fechaLimite, @fecha, @usuario)",
                        new
                        {
                            tipoDestinatario, titulo = titulo.Trim(), mensaje, idEmpresa, idSucursalOrigen,
                            idSucursalDestino = tipoDestinatario == TipoDestinatarioMensaje.Sucursal || tipoDestinatario == TipoDestinatarioMensaje.Area ? idSucursalDestino : null,
                            idUsuario = tipoDestinatario == TipoDestinatarioMensaje.Usuario ? idUsuario : null,
                            idArea = tipoDestinatario == TipoDestinatarioMensaje.Area ? idArea : null,
                            fechaLimite, fecha = DateTime.Now, usuario = ctx.Usuario?.ID
                        });
                    return (long)ctx.Escalar("SELECT last_insert_rowid()");
                });
        }

        #endregion

        private class ValeFila
        {
            public long IDVale { get; set; }
            public long? IDEmpresa { get; set; }
            public EstadoVale Estado { get; set; }
            public DateTime? FechaVencimiento { get; set; }
        }

        private class ArqueoFila
        {
            public long IDArqueoCaja { get; set; }
            public DateTime Fecha { get; set; }
        }

        private class FacturaSuspendidaFila
        {
            public long IDFactura { get; set; }
            public long? IDSucursal { get; set; }
            public bool Suspendida { get; set; }
        }
    }
}
