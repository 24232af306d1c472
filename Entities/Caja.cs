/*
 * A till in a branch, where IDCaja reads and writes the base ID. It keeps NombreCaja and Nombre as
 * separate properties.
 */
namespace MileLio.Entities
{
    public class Caja : STEntity
    {
        public long IDCaja { get => ID; set => ID = value; }

        public string NombreCaja { get; set; }
        public long IDSucursal { get; set; }
        public Sucursal Sucursal { get; set; }

        public string Nombre { get; set; }
    }
}
