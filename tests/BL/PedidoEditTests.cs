/*
 * Exercises saving, reading back and changing the state of transfer orders between the sucursales
 * and deposits that StockDatos creates. While an order stays Pendiente, its lines can be edited
 * and saved again. After it is accepted, a save is refused. States also move through
 * ConfirmarPedidoPorSolicitante and AceptarPedido, with or without a shared QueryHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>The order edit form (PedidoEdit): saving a new order and changing it while Pendiente.</summary>
    public class PedidoEditTests
    {
        [Fact]
        public void Guardar_pedido_lo_numera_y_solo_lo_modifica_mientras_esta_pendiente()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var f = db.Facade;
                var pedido = new Pedido { SucursalOrigen = d.Centro, SucursalDestino = d.Norte, DepositoDestino = d.DepNorte, Descripcion = "urgente" };
                pedido.SKUs.Add(new PedidoSKU { SKUEmpresa = d.Remera, Cantidad = 5 });
                pedido.SKUs.Add(new PedidoSKU { SKUEmpresa = d.Pantalon, Cantidad = 2 });
                f.SavePedido(pedido);

                var leido = f.GetPedidoForEdit(pedido.GetEntityID());
                // The new order got the PED series and starts Pendiente. The destination ids are
                // nullable, hence Value.
                Assert.Equal(("PED", EstadoPedido.Pendiente, d.Centro.ID, d.Norte.ID, d.DepNorte.ID, "urgente"),
                    (leido.SerieInterna, leido.EstadoPedido, leido.IDSucursalOrigen, leido.IDSucursalDestino.Value, leido.IDDepositoDestino.Value, leido.Descripcion));
                // Ordering by ID returns the lines in the order they were added: 5 then 2.
                Assert.Equal(new[] { 5d, 2d }, leido.SKUs.OrderBy(x => x.ID).Select(x => x.Cantidad));

                // Saving the edited order replaces its lines: the removed line is gone on reread,
                // and the kept one reads 7.
                leido.SKUs.Remove(leido.SKUs.Single(x => x.IDSKUEmpresa == d.Pantalon.ID));
                leido.SKUs.Single().Cantidad = 7;
                f.SavePedido(leido);
                Assert.Equal(7d, f.GetPedidoForEdit(pedido.GetEntityID()).SKUs.Single().Cantidad);

                // An order whose origin and destination are the same sucursal is refused.
                leido.SucursalDestino = d.Centro;
                Assert.Throws<BusinessException>(() => f.SavePedido(leido));
                // The destination is restored first, so the next refusal comes from the accepted
                // state alone.
                leido.SucursalDestino = d.Norte;
                f.AceptarPedido(pedido.GetEntityID());
                Assert.Throws<BusinessException>(() => f.SavePedido(leido));
                // This order has neither a deposit nor lines, and the assert doesn't show which
                // one causes the refusal.
                Assert.Throws<BusinessException>(() => f.SavePedido(new Pedido { SucursalOrigen = d.Centro, SucursalDestino = d.Norte }));
            }
        }

        [Fact]
        public void Tras_cambiar_de_estado_el_pedido_releido_con_el_mismo_QueryHelper_tiene_el_estado_nuevo()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var qh = new QueryHelper())
            {
                var d = new StockDatos(db);
                var pedido = new Pedido { SucursalOrigen = d.Centro, SucursalDestino = d.Norte, DepositoDestino = d.DepNorte };
                pedido.SKUs.Add(new PedidoSKU { SKUEmpresa = d.Remera, Cantidad = 1 });
                // One QueryHelper carries the save, the state change and the read, and the reread
                // through it must show Enviado rather than Pendiente.
                db.Facade.SavePedido(pedido, qh);
                db.Facade.ConfirmarPedidoPorSolicitante(pedido.GetEntityID(), qh);
                Assert.Equal(EstadoPedido.Enviado, db.Facade.GetPedidoForEdit(pedido.GetEntityID(), qh).EstadoPedido);
            }
        }

        [Fact]
        public void Los_pedidos_Observados_de_PedidosPull_se_confirman_y_se_aceptan()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // Each tuple holds the SKU id, destination sucursal id, quantity and destination
                // deposit id. The test then indexes two orders from the result.
                var lineas = new List<Tuple<long, long, double, long>> { Tuple.Create(d.Remera.ID, d.Norte.ID, 3.0, d.DepNorte.ID), Tuple.Create(d.Pantalon.ID, d.Norte.ID, 2.0, d.DepNorte.ID) };
                var pedidos = db.Facade.CreatePedidosFromPedidosPull(d.Centro.ID, lineas, 1);
                // Both orders are saved as Observado. From there, confirming by the requester
                // gives Enviado and accepting gives Recibido.
                pedidos.ForEach(p => p.EstadoPedido = EstadoPedido.Observado);
                db.Facade.SavePedidos(pedidos);
                db.Facade.ConfirmarPedidoPorSolicitante(pedidos[0].GetSelectionEntityID());
                db.Facade.AceptarPedido(pedidos[1].GetSelectionEntityID());
                Assert.Equal(new[] { EstadoPedido.Enviado, EstadoPedido.Recibido }, pedidos.Select(p => db.Facade.GetPedidoForEdit(p.GetSelectionEntityID()).EstadoPedido));
            }
        }
    }
}
