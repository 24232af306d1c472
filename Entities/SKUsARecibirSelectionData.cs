/*
 * Row giving a quantity of one SKU to be received at a branch.
 */
namespace MileLio.Entities
{
    public class SKUsARecibirSelectionData : EntitySelectionData
    {
        public string Sucursal { get; set; }
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
        public double Cantidad { get; set; }
    }
}
