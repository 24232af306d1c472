/*
 * Flat selection row for a Promocion, where the company is reduced to its ID and the promotion
 * kind appears as Tipo.
 */
namespace MileLio.Entities
{
    public class PromocionSelectionData : EntitySelectionData<Promocion>
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public bool Habilitada { get; set; }
        public long IDEmpresa { get; set; }
        public TipoPromocionComision Tipo { get; set; }
    }
}
