/*
 * Keeps one SKU's stock and sales for each branch in a dictionary keyed by branch ID, which the
 * setters fill and the getters and totals read. SetStockSucursal overwrites a branch's four stock
 * figures at once, while AddVentaSucursal adds to its sales, so sales from several calls build up.
 * A branch enters the dictionary on its first set or add. Reading a branch that was never added
 * returns 0 and does not add it. The totals sum over only the branches added so far.
 */
using System.Collections.Generic;
using System.Linq;
using MileLio.Entities;

namespace MileLio.Common.BL.Model
{
    /// <summary>The stock and the sales of one SKU in each of several branches.</summary>
    public class StockSKUSucursales
    {
        private class StockSucursal
        {
            public double Deposito;
            public double Transito;
            public double Reservado;
            public double Auditoria;
            public double Venta;
        }

        private readonly Dictionary<long, StockSucursal> _Sucursales = new Dictionary<long, StockSucursal>();

        public long IDSkuEmpresa { get; set; }

        public SKUEmpresaSelectionData SKUData { get; set; }

        public double StockTotal => _Sucursales.Values.Sum(x => x.Deposito);

        public double StockTotalTransito => _Sucursales.Values.Sum(x => x.Transito);

        public double StockTotalAuditoria => _Sucursales.Values.Sum(x => x.Auditoria);

        public double VentaTotal => _Sucursales.Values.Sum(x => x.Venta);

        /// <summary>
        /// Sales are left out of the test. With no branch added yet, All over the empty set gives
        /// true.
        /// </summary>
        public bool TodosLosStocksSonCero => _Sucursales.Values.All(x => x.Deposito == 0 && x.Transito == 0 && x.Reservado == 0 && x.Auditoria == 0);

        public void SetStockSucursal(Sucursal sucursal, double deposito, double transito, double reservado, double auditoria)
        {
            SetStockSucursal(sucursal.ID, deposito, transito, reservado, auditoria);
        }

        public void SetStockSucursal(long idSucursal, double deposito, double transito, double reservado, double auditoria)
        {
            var s = Sucursal(idSucursal);
            s.Deposito = deposito;
            s.Transito = transito;
            s.Reservado = reservado;
            s.Auditoria = auditoria;
        }

        /// <summary>
        /// This adds rather than sets: calls with 3 and then 2 units leave 5 for the branch.
        /// </summary>
        public void AddVentaSucursal(long idSucursal, double unidades)
        {
            Sucursal(idSucursal).Venta += unidades;
        }

        public double GetStockSucursal(long idSucursal) => Valor(idSucursal, x => x.Deposito);

        /// <summary>The units in the branch less those its pending delivery notes reserve.</summary>
        public double GetStockDisponibleSucursal(long idSucursal) => Valor(idSucursal, x => x.Deposito - x.Reservado);

        public double GetStockTransitoSucursal(long idSucursal) => Valor(idSucursal, x => x.Transito);

        public double GetStockReservadoSucursal(long idSucursal) => Valor(idSucursal, x => x.Reservado);

        public double GetStockAuditoriaSucursal(long idSucursal) => Valor(idSucursal, x => x.Auditoria);

        public double GetVentaSucursal(long idSucursal) => Valor(idSucursal, x => x.Venta);

        /// <summary>
        /// Gets the branch's entry or creates it, so every write lands in the dictionary.
        /// </summary>
        private StockSucursal Sucursal(long idSucursal)
        {
            if (!_Sucursales.TryGetValue(idSucursal, out var s))
                _Sucursales[idSucursal] = s = new StockSucursal();
            return s;
        }

        private double Valor(long idSucursal, System.Func<StockSucursal, double> valor)
        {
            return _Sucursales.TryGetValue(idSucursal, out var s) ? valor(s) : 0;
        }
    }
}
