using MileLio.Entities;

namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// The stock of a SKU in a branch or warehouse: the units there (CantDeposito), those that
    /// pending delivery notes reserve, those on their way there, those under audit (reception
    /// differences) and those that open orders ask for.
    /// </summary>
    public class ConsultaStock
    {
        public long IDSkuEmpresa { get; set; }

        public SKUEmpresaSelectionData SKUEmpresaData { get; set; }

        public long IDSucursal { get; set; }

        public Sucursal Sucursal { get; set; }

        public long? IDDeposito { get; set; }

        public Deposito Deposito { get; set; }

        public double CantDeposito { get; set; }

        public double CantReservada { get; set; }

        public double CantReservado => CantReservada;

        public double CantEnTransitoRecibir { get; set; }

        public double CantEnAuditoria { get; set; }

        public double CantPedido { get; set; }

        /// <summary>The units there less those reserved, plus those on their way when the query counts them.</summary>
        public double CantDisponibleTeorica { get; set; }

        public double CantTeorico => CantDisponibleTeorica;

        public decimal TotalPrecioIvaIncDepo => (decimal)CantDeposito * (SKUEmpresaData?.PrecioIVAInc ?? 0);

        public bool AreAllZero()
        {
            return CantDeposito == 0 && CantReservada == 0 && CantEnTransitoRecibir == 0 && CantEnAuditoria == 0 && CantPedido == 0;
        }
    }
}
