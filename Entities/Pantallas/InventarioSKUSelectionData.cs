/*
 * One SKU of an inventory count, with its theoretical and counted amounts.
 */
namespace MileLio.Entities.Pantallas
{
    public class InventarioSKUSelectionData : EntitySelectionData
    {
        public decimal CantidadTeorica { get; set; }
        public decimal CantidadContada { get; set; }
        public long IDSKUEmpresa { get; set; }
        public string CodigoSKU { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// Counted minus theoretical: 8 counted against 10 expected gives -2, a shortfall.
        /// </summary>
        public decimal Diferencia => CantidadContada - CantidadTeorica;
    }
}
