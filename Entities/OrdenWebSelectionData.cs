/*
 * A search row for web orders with its own IDOrdenWeb, kept apart from the inherited ID, plus
 * invoice, state and pickup branch.
 */
namespace MileLio.Entities
{
    public class OrdenWebSelectionData : EntitySelectionData<OrdenWeb>
    {
        public long IDOrdenWeb { get; set; }
        /// <summary>
        /// IDFactura and IDSucursalRetiro are nullable, so either may be absent.
        /// </summary>
        public long? IDFactura { get; set; }
        public FacturaSelectionData Factura { get; set; }
        public OrdenWebEstado Estado { get; set; }
        public long? IDSucursalRetiro { get; set; }
    }
}
