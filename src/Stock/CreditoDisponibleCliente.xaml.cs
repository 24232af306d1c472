/*
 * Builds the rows of a window that sets a customer's available credit against the current order,
 * with every amount in the order's currency. The constructor stores the order, builds the rows
 * through GetCreditoDisponibleClienteData and takes the currency symbol, all before
 * InitializeComponent runs. The categories are pending orders, unbilled delivery notes, account
 * balance, deferred cheques, credit limit and the current order. Each of the first four is
 * gathered into a dictionary of (amount, source currency id, target currency id) under a string
 * key, converted in one batch by Facade.ConvertListPrecioCotizInterbancaria, and read back under
 * the same key. Amounts that use up credit are shown negative.
 */
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Stock;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Lógica de interacción para CreditoDisponibleCliente.xaml
    /// </summary>
    public partial class CreditoDisponibleCliente : CasoUso
    {
        /// <summary>
        /// One displayed row: Index groups the category (0 to 5 in the order the rows are added),
        /// Documento labels it, and MontoPendiente is the signed amount in the order's currency,
        /// rounded to two decimals.
        /// </summary>
        public class PendienteData
        {
            public int Index { get; set; }

            public string Documento { get; set; }

            public string Detalle { get; set; }

            public decimal MontoPendiente { get; set; }

            public string Referencia { get; set; }
        }

        public List<PendienteData> CreditoDisponibleData { get; set; }
        public Pedido PedidoActual { get; set; }
        public string MonedaSimbolo { get; set; }

        public CreditoDisponibleCliente(ClienteCreditoDisponiblePedido creditoDisponible
            , Pedido pedidoActual
            , IIPointApp app
            ) : base(app)
        {
            PedidoActual = pedidoActual;
            // Has to run after PedidoActual is assigned, because the builder reads
            // this.PedidoActual for the target currency and for the current order's lines.
            CreditoDisponibleData = GetCreditoDisponibleClienteData(creditoDisponible);
            // pedidoActual.Moneda is dereferenced here, so the order must come with its currency
            // loaded.
            MonedaSimbolo = pedidoActual.Moneda.Simbolo;

            this.InitializeComponent();
        }

        private List<PendienteData> GetCreditoDisponibleClienteData(ClienteCreditoDisponiblePedido creditoDisponible)
        {
            try
            {
                List<PendienteData> result = new List<PendienteData>();
                //Pedidos pendientes total siempre en moneda pedido
                Dictionary<string, Tuple<decimal, long, long>> _pendientePedidosMontosInput = new Dictionary<string, Tuple<decimal, long, long>>();
                // An order is only counted if at least one of its lines still has
                // CantidadPendiente > 0, and only those lines are summed at PrecioUnitarioIvaInc ×
                // pending quantity. For example, 2 pending at 10.50 plus 1 at 4 gives 25.00. The
                // key is the order ID, so a repeated ID makes Dictionary.Add throw.
                foreach (PedidoSelectionData item in creditoDisponible.pedidosPendientes)
                {
                    if (item.Lineas.Count() > 0 && item.Lineas.Where(x => x.CantidadPendiente > 0).Any())
                    {
                        _pendientePedidosMontosInput.Add(item.ID.ToString()
                                            , new Tuple<decimal, long, long>(item.Lineas.Where(x => x.CantidadPendiente > 0)
                                                .Sum(x => (x.PrecioUnitarioIvaInc * (decimal)x.CantidadPendiente))
                                                , item.IDMoneda.Value
                                                , this.PedidoActual.IDMoneda.Value)
                                            );
                    };
                };
                // Converts all order totals in one call; the returned dictionary is read back by
                // the same order-ID keys.
                Dictionary<string, decimal> _pendientePedidosMontosOut = this.Facade.ConvertListPrecioCotizInterbancaria(_pendientePedidosMontosInput);
                foreach (PedidoSelectionData item in creditoDisponible.pedidosPendientes)
                {
                    // Uses the same filter as the first loop, so only orders that were put into
                    // the conversion input are looked up.
                    if (item.Lineas.Count() > 0 && item.Lineas.Where(x => x.CantidadPendiente > 0).Any())
                    {
                        // The converted total is rounded, then negated, because pending orders use
                        // up credit: 25.004 becomes -25.00.
                        result.Add(new PendienteData()
                        {
                            Index = 0,
                            Documento = "Pedidos",
                            MontoPendiente = Math.Round((_pendientePedidosMontosOut[item.ID.ToString()] * -1), 2),
                            Detalle = item.SerieYNroInterno,
                            Referencia = StringUtils.FormatString("Ref.: {0}", item.ID.ToString()),
                        });                         
                    };
                    
                };

                Dictionary<string, Tuple<decimal, long, long>> _remitosPendientesMontosInput = new Dictionary<string, Tuple<decimal, long, long>>();
                foreach (RemitoSelectionData item in creditoDisponible.remitosNoFacturados)
                {
                    // Only notes with lines are converted. A note whose IDMoneda is 0 is entered
                    // with amount 0 and with the order's currency as its source, so its row shows
                    // zero.
                    if (item.Lineas.Count() > 0)
                    {
                        _remitosPendientesMontosInput.Add(item.ID.ToString()
                                                , new Tuple<decimal, long, long>(item.IDMoneda != 0 ? item.TotalFinalIVAIncl : 0.0m
                                                    , item.IDMoneda != 0 ? item.IDMoneda : this.PedidoActual.IDMoneda.Value
                                                    , this.PedidoActual.IDMoneda.Value)
                                                );
                    };
                };
                Dictionary<string, decimal> _remitosPendientesMontosOut = this.Facade.ConvertListPrecioCotizInterbancaria(_remitosPendientesMontosInput);
                foreach (RemitoSelectionData item in creditoDisponible.remitosNoFacturados)
                {
                    // Skips notes that never went into the conversion input, for example those
                    // with no lines.
                    if (!_remitosPendientesMontosOut.ContainsKey(item.ID.ToString()))
                        continue;

                    result.Add(new PendienteData()
                    {
                        Index = 1,
                        Documento = "Remitos No Facturados",
                        MontoPendiente = Math.Round((_remitosPendientesMontosOut[item.ID.ToString()] * -1), 2),
                        Detalle = item.SerieYNroInterno,
                        Referencia = StringUtils.FormatString("Ref.: {0}", item.ID.ToString()),
                    });
                };

                Dictionary<string, Tuple<decimal, long, long>> _saldoPendientesMontosInput = new Dictionary<string, Tuple<decimal, long, long>>();
                foreach (PagoFacturaSelectionData item in creditoDisponible.saldoPendiente)
                {
                    // Entries without a Vencimiento are keyed "R-" plus Data.ID and due
                    // installments "V-" plus Vencimiento.ID, so IDs from the two sources don't
                    // collide in one dictionary. A missing ImportePendienteConSigno counts as 0.
                    _saldoPendientesMontosInput.Add(item.Vencimiento == null ? StringUtils.FormatString("R-{0}", item.Data.ID)
                                                : StringUtils.FormatString("V-{0}", item.Vencimiento.ID)
                                            , new Tuple<decimal, long, long>(
                                                item.Data.ImportePendienteConSigno.HasValue ? item.Data.ImportePendienteConSigno.Value : 0.0m
                                                , item.Data.IDMoneda
                                                , this.PedidoActual.IDMoneda.Value)
                                            );
                };
                Dictionary<string, decimal> _saldoPendientesMontosOut = this.Facade.ConvertListPrecioCotizInterbancaria(_saldoPendientesMontosInput);
                foreach (PagoFacturaSelectionData item in creditoDisponible.saldoPendiente)
                {
                    // The key is rebuilt with the same expression as in the input loop, so the two
                    // must stay in step. The amount is rounded before the sign is applied: "R-"
                    // rows keep their converted sign and "V-" rows are negated. For example,
                    // 120.456 due on an installment becomes -120.46.
                    result.Add(new PendienteData()
                    {
                        Index = 2,
                        Documento = "Estado de Cuenta",
                        MontoPendiente = Math.Round(_saldoPendientesMontosOut[item.Vencimiento == null ? StringUtils.FormatString("R-{0}", item.Data.ID)
                                                : StringUtils.FormatString("V-{0}", item.Vencimiento.ID)], 2) * (item.Vencimiento == null ? 1 : -1),
                        Referencia = item.Vencimiento == null ? "A Cuenta" : item.Vencimiento.VencimientoAtrasadoString,
                        Detalle = item.ToString()
                    });
                }

                Dictionary<string, Tuple<decimal, long, long>> _chequesDiferidosMontosInput = new Dictionary<string, Tuple<decimal, long, long>>();
                foreach (ChequeDiferidoClienteMayorista item in creditoDisponible.chequesDiferidos)
                {
                    // Cheques tied to an invoice are keyed "F-" plus idFacturaMedioPago, and the
                    // others "R-" plus idReciboMedioPago. This dictionary is separate from the
                    // balance one, so these "R-" keys don't meet those.
                    _chequesDiferidosMontosInput.Add(item.esFactura ? StringUtils.FormatString("F-{0}", item.idFacturaMedioPago.ToString()) 
                                                : StringUtils.FormatString("R-{0}", item.idReciboMedioPago.ToString())
                                            , new Tuple<decimal, long, long>(item.monto
                                                , item.moneda.IDMoneda, this.PedidoActual.IDMoneda.Value)
                                            );
                };
                Dictionary<string, decimal> _chequesDiferidosMontosOut = this.Facade.ConvertListPrecioCotizInterbancaria(_chequesDiferidosMontosInput);
                foreach (ChequeDiferidoClienteMayorista item in creditoDisponible.chequesDiferidos)
                {
                    // Deferred cheques are always shown negative after rounding, since they are
                    // counted against the credit.
                    result.Add(new PendienteData()
                    {
                        Index = 3,
                        Documento = "Cheques Diferidos",
                        MontoPendiente = Math.Round(_chequesDiferidosMontosOut[item.esFactura ? StringUtils.FormatString("F-{0}", item.idFacturaMedioPago.ToString()) 
                                                : StringUtils.FormatString("R-{0}", item.idReciboMedioPago.ToString())], 2) * -1,
                        Referencia = item.serieYNumero,
                        Detalle = StringUtils.FormatString("Vencimiento: {0} | {1} Ref.:{2}", item.fecha, item.esFactura ? "Factura" : "Recibo", item.idDocumento),
                    });
                }

                // The credit-limit row is only added when a credit currency is present. It is
                // converted on its own through GetPrecioCotizacionInterbancaria, a missing
                // valorCredito counts as 0, and it stays positive as the credit granted.
                if (creditoDisponible?.monedaCredito?.IDMoneda != null)
                {
                    result.Add(new PendienteData()
                    {
                        Index = 4,
                        Documento = "Crédito",
                        MontoPendiente = Math.Round(this.Facade.GetPrecioCotizacionInterbancaria(creditoDisponible.valorCredito.GetValueOrDefault(), new EntityID<Moneda>(creditoDisponible.monedaCredito.IDMoneda), new EntityID<Moneda>(this.PedidoActual.IDMoneda.Value)), 2),
                        Detalle = "Crédito Máximo"
                    });
                }

                // Always added last: the current order's Total_Linea sum is negated and rounded
                // without any currency conversion, and Detalle and Referencia stay null.
                result.Add(new PendienteData()
                {
                    Index = 5,
                    Documento = "Pedido Actual",
                    MontoPendiente = Math.Round(this.PedidoActual.SKUs.Sum(x => x.Total_Linea) * -1, 2),
                });

                return result;
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying only the message; the original exception
                // type and stack trace are not passed on.
                throw new Exception(ex.Message);
            }
        }        
    }
}
