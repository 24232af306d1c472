using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Orders of the stock screens: the replenishment orders that PedidosPull builds (a branch
    /// asks another, the origin, for units) and the units of a customer's orders still to be
    /// delivered. An order line is served by the delivery notes that supply it (their
    /// confirmation adds to its CantidadServida).
    /// </summary>
    public partial class CommonFacade
    {
        private const string SeriePedidos = "PED";

        /// <summary>The number that follows the last order of the series.</summary>
        private static long SiguienteNumeroPedido(Contexto ctx, string serie)
        {
            return 1 + Convert.ToInt64(ctx.Escalar("SELECT coalesce(max(NumeroInterno), 0) FROM Pedido WHERE coalesce(SerieInterna, '') = coalesce(@serie, '')", new { serie }));
        }

        /// <summary>The first active document type of the orders (null when there is none).</summary>
        private static long? TipoDocumentoPedido(Contexto ctx)
        {
            var tipo = ctx.Escalar("SELECT IDTipoDocumento FROM TipoDocumento WHERE Tipo = @tipo AND Activo = 1 ORDER BY IDTipoDocumento LIMIT 1", new { tipo = TipoDoc.PEDIDO });
            return tipo == null ? (long?)null : Convert.ToInt64(tipo);
        }

        /// <summary>
        /// The orders (not saved) that serve the lines (SKU, destination branch, units, destination
        /// warehouse) from the origin branch: one order per destination warehouse, split every
        /// lineasPorPedido lines, each line priced with the origin's first current price list.
        /// </summary>
        public List<PedidoSelectionData> CreatePedidosFromPedidosPull(long idSucursalOrigen, List<Tuple<long, long, double, long>> lineas, int lineasPorPedido, QueryHelper queryHelper = null)
        {
            lineas = (lineas ?? new List<Tuple<long, long, double, long>>()).Where(x => x.Item3 > 0).ToList();
            if (lineas.Any(x => x.Item2 == idSucursalOrigen))
                throw new BusinessException("Una sucursal no puede pedirse mercadería a sí misma.");
            var skus = GetSKUsEmpresaByIDs(lineas.Select(x => new EntityID<SKUEmpresa>(x.Item1)).Distinct().ToList(), true, queryHelper).ToDictionary(x => x.ID);
            var faltan = lineas.Where(x => !skus.ContainsKey(x.Item1)).Select(x => x.Item1).Distinct().ToList();
            if (faltan.Any())
                throw new BusinessException("No existen los artículos " + string.Join(", ", faltan) + ".");
            var lista = GetPrimeraListaPrecioSucursalVigente(new EntityID<Sucursal>(idSucursalOrigen), queryHelper)?.ListaPrecio;
            var precios = lista == null ? new Dictionary<long, decimal>()
                : GetPreciosSKU(skus.Values.Select(DatoSKU).ToList(), new List<EntityID<ListaPrecio>> { lista.GetEntityID() }, queryHelper).ToDictionary(x => x.IDSKUEmpresa, x => x.PrecioIVAInc);
            var tamanio = lineasPorPedido > 0 ? lineasPorPedido : int.MaxValue;
            var pedidos = new List<PedidoSelectionData>();
            foreach (var destino in lineas.GroupBy(x => new { Sucursal = x.Item2, Deposito = x.Item4 }).OrderBy(g => g.Key.Sucursal).ThenBy(g => g.Key.Deposito))
            {
                var delDestino = destino.GroupBy(x => x.Item1).Select(g => Tuple.Create(g.Key, g.Sum(x => x.Item3))).OrderBy(x => x.Item1).ToList();
                for (var i = 0; i < delDestino.Count; i += tamanio)
                {
                    var nombre = $"Pedido {pedidos.Count + 1}";
                    pedidos.Add(new PedidoSelectionData
                    {
                        SerieYNroInterno = nombre,
                        IDSucursalOrigen = idSucursalOrigen,
                        IDSucursalDestino = destino.Key.Sucursal,
                        IDDepositoDestino = destino.Key.Deposito,
                        IDMoneda = lista?.Moneda?.ID,
                        EstadoPedido = EstadoPedido.Pendiente,
                        Lineas = delDestino.Skip(i).Take(tamanio).Select(x => new PedidoSelectionData.PedidoLineaSelectionData
                        {
                            Pedido = nombre,
                            IDSKUEmpresa = x.Item1,
                            SKUEmpresa = skus[x.Item1],
                            Cantidad = x.Item2,
                            CantidadPendiente = x.Item2,
                            PrecioUnitarioIvaInc = precios.GetValue(x.Item1),
                        }).ToList(),
                    });
                }
            }
            return pedidos;
        }

        /// <summary>
        /// Saves the new orders with their lines, numbered next in the orders' series, dated now;
        /// each gets back its ID and number. An order needs lines and an origin other than its
        /// destination.
        /// </summary>
        public void SavePedidos(List<PedidoSelectionData> pedidos, QueryHelper queryHelper = null)
        {
            pedidos = pedidos ?? new List<PedidoSelectionData>();
            foreach (var p in pedidos)
            {
                if (p.ID != 0)
                    throw new ErrorDeProgramacionException("SavePedidos sólo crea pedidos nuevos.");
                if (p.Lineas == null || !p.Lineas.Any(x => x.Cantidad > 0))
                    throw new BusinessException("Un pedido debe tener artículos.");
                if (p.IDSucursalDestino == p.IDSucursalOrigen)
                    throw new BusinessException("Una sucursal no puede pedirse mercadería a sí misma.");
            }
            using (var ctx = AbrirContexto(queryHelper))
            {
                var tipo = TipoDocumentoPedido(ctx);
                ctx.EnTransaccion(() =>
                {
                    foreach (var p in pedidos)
                    {
                        var numero = SiguienteNumeroPedido(ctx, SeriePedidos);
                        var serieYNumero = NumeroDocumento(SeriePedidos, numero);
                        ctx.Ejecutar(@"INSERT INTO Pedido (SerieInterna, NumeroInterno, SerieYNroInterno, Descripcion, IDTipoDocumento, EstadoPedido, IDEmpresa,
                                IDSucursalOrigen, IDSucursalDestino, IDDepositoDestino, IDMoneda, Fecha)
                            VALUES (@serie, @numero, @serieYNumero, @descripcion, @tipo, @estado, @empresa, @origen, @destino, @deposito, @moneda, @fecha)",
                            new
                            {
                                serie = SeriePedidos, numero, serieYNumero, descripcion = p.Descripcion, tipo, estado = p.EstadoPedido, empresa = Empresa?.ID,
                                origen = p.IDSucursalOrigen, destino = p.IDSucursalDestino, deposito = p.IDDepositoDestino, moneda = p.IDMoneda, fecha = DateTime.Now,
                            });
                        p.ID = (long)ctx.Escalar("SELECT last_insert_rowid()");
                        p.SerieYNroInterno = serieYNumero;
                        foreach (var l in p.Lineas.Where(x => x.Cantidad > 0))
                        {
                            ctx.Ejecutar(@"INSERT INTO PedidoSKU (IDPedido, IDSKUEmpresa, Cantidad, PrecioUnitarioIvaInc, Total_Linea)
                                VALUES (@pedido, @sku, @cantidad, @precio, @total)",
                                new { pedido = p.ID, sku = l.IDSKUEmpresa, cantidad = l.Cantidad, precio = l.PrecioUnitarioIvaInc, total = l.PrecioUnitarioIvaInc * (decimal)l.Cantidad });
                            l.Pedido = serieYNumero;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The lines of the customer's open orders that still have units to deliver (their
        /// CantidadPendiente), less those already on pending delivery notes, with their SKUs. The
        /// lines are read apart from the caller's context: the units on pending notes count in
        /// their CantidadServida.
        /// </summary>
        public List<PedidoSKU> GetUnidadesPendienteCliente(Cliente cliente, QueryHelper queryHelper = null)
        {
            if (cliente == null)
                throw new BusinessException("El remito debe tener un cliente para traer sus unidades pendientes.");
            using (var ctx = AbrirContexto(queryHelper, true))
            {
                var f = new FiltroSql();
                var sql = $@"SELECT ps.IDPedidoSKU, ps.Cantidad - ps.CantidadServida - coalesce((SELECT sum(rl.CantidadEnviar) FROM RemitoLinea rl JOIN Remito r ON r.IDRemito = rl.IDRemito
                        WHERE rl.IDPedidoSKUAbastece = ps.IDPedidoSKU AND r.EstadoRemito IN ({f.Lista(EstadosPendientes)})), 0)
                    FROM PedidoSKU ps JOIN Pedido p ON p.IDPedido = ps.IDPedido
                    WHERE p.IDCliente = {f.Param(cliente.ID)} AND p.EstadoPedido <> {f.Param(EstadoPedido.Cerrado)} AND p.Cancelado = 0
                    ORDER BY p.IDPedido, ps.IDPedidoSKU";
                var pendientes = new Dictionary<long, double>();
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        if (r.GetDouble(1) > 0)
                            pendientes[r.GetInt64(0)] = r.GetDouble(1);
                var lineas = ctx.PorIDs(typeof(PedidoSKU), pendientes.Keys).Values.Cast<PedidoSKU>().OrderBy(x => x.ID).ToList();
                var skus = CargarSKUsEmpresa(lineas.Select(x => x.IDSKUEmpresa).Distinct().ToList(), queryHelper, false).ToDictionary(x => x.ID);
                foreach (var l in lineas)
                {
                    l.SKUEmpresa = skus.GetValue(l.IDSKUEmpresa);
                    l.CantidadServida = l.Cantidad - pendientes[l.ID];
                }
                return lineas;
            }
        }
    }
}
