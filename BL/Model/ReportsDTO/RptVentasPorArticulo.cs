using System;
using MileLio.Entities;

namespace MileLio.Server.BL.Model.ReportsDTO
{
    /// <summary>
    /// The units of a SKU sold in a branch over a period, for one sale price and cost (the sales
    /// history groups by them) or for all of them.
    /// </summary>
    public class RptVentasPorArticulo
    {
        public long IDSkuEmpresa { get; set; }

        public long IDSucursal { get; set; }

        public double Unidades { get; set; }

        public bool EsSaldoVenta { get; set; }

        public decimal PrecioVenta { get; set; }

        public decimal? CostoVenta { get; set; }

        public DateTime? UltimaVenta { get; set; }

        public string MonedaSimbolo { get; set; }

        public SKUEmpresaSelectionData SKUEmpresaData { get; set; }
    }
}
