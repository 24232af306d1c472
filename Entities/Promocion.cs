/*
 * A promotion entity holding its name, description, an enabled flag, the company it belongs to and
 * its TipoPromocionComision.
 */
namespace MileLio.Entities
{
    public class Promocion : STEntity
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public bool Habilitada { get; set; }
        public Empresa Empresa { get; set; }
        public TipoPromocionComision TipoPromocionComision { get; set; }
    }
}
