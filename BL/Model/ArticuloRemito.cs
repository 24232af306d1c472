using System.Collections.Generic;
using MileLio.Entities;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// A line of a delivery note as its screen works it: the note's line with the stock of the
    /// origin warehouse, the location it is taken from, the units counted in a control pass and
    /// how a reception difference is resolved.
    /// </summary>
    public class ArticuloRemito
    {
        public enum AccionesDiferenciasRemito
        {
            AjustarStock,
            GenerarNC,
            GenerarRemitoDevolucion,
            GenerarND,
            DevolverSobranteMail,
            DevolverFaltanteMail
        }

        private readonly IList<ArticuloRemito> _Articulos;
        private long? _IDPedidoSKU_UnidadesPendientes;

        public ArticuloRemito(RemitoLinea linea, IList<ArticuloRemito> articulos)
        {
            Linea = linea;
            _Articulos = articulos;
            UbicacionesSinStockAdded = new List<long>();
        }

        public RemitoLinea Linea { get; }

        public double CantidadEnviar
        {
            get { return Linea.CantidadEnviar; }
            set { Linea.CantidadEnviar = value; }
        }

        public double CantidadRecibida
        {
            get { return Linea.CantidadRecibida; }
            set { Linea.CantidadRecibida = value; }
        }

        /// <summary>Units counted in a control pass.</summary>
        public double Control { get; set; }

        /// <summary>Units that stay on the note when it is split (DividirRemito).</summary>
        public double CantidadDividir { get; set; }

        public bool IsAddingCant { get; set; }

        /// <summary>Stock of the origin warehouse less its reservations.</summary>
        public double StockActual { get; set; }

        /// <summary>Stock of the origin warehouse.</summary>
        public double StockActualReal { get; set; }

        /// <summary>The location of the origin warehouse the units are taken from.</summary>
        public DepositoUbicacion Ubicacion { get; set; }

        /// <summary>Locations without stock of the SKU that the user added to the line's choices.</summary>
        public List<long> UbicacionesSinStockAdded { get; }

        public AccionesDiferenciasRemito? AccionDiferencia { get; set; }

        /// <summary>The order line whose pending units this line serves; it is the line's IDPedidoSKUAbastece.</summary>
        public long? IDPedidoSKU_UnidadesPendientes
        {
            get { return _IDPedidoSKU_UnidadesPendientes; }
            set
            {
                _IDPedidoSKU_UnidadesPendientes = value;
                if (value.HasValue)
                    Linea.IDPedidoSKUAbastece = value;
            }
        }

        public string CodigoSKU => Linea.SKUEmpresa?.CodigoInterno?.CodigoBarras;

        public string SKU => Linea.SKUEmpresa?.SKU?.Nombre;

        public string CodigoProducto => Producto_?.CodigoInterno;

        public string Producto => Producto_?.Nombre;

        private Producto Producto_ => Linea.SKUEmpresa?.SKU?.Producto ?? Linea.SKUEmpresa?.ProductoEmpresa?.Producto;

        public decimal Total => Linea.PrecioUnitario * (decimal)CantidadEnviar;

        /// <summary>The units of the same SKU on all the lines of the note (a SKU may be on several).</summary>
        public double CantidadEnviarSKU
        {
            get
            {
                double total = 0;
                foreach (var a in _Articulos ?? new List<ArticuloRemito> { this })
                    if (a.Linea.IDSKUEmpresa == Linea.IDSKUEmpresa)
                        total += a.CantidadEnviar;
                return total;
            }
        }

        /// <summary>The origin warehouse has fewer units than the note sends of the SKU.</summary>
        public bool MostrarAlertaStock => StockActual < CantidadEnviarSKU;

        public string AlertaStockMessage => MostrarAlertaStock
            ? $"{CodigoSKU}: se envían {CantidadEnviarSKU} y el depósito tiene {StockActual} disponibles."
            : null;
    }
}
