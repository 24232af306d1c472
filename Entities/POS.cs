/*
 * A point of sale: its branch, number, accumulating cash register and the document types allowed
 * to its users.
 */
namespace MileLio.Entities
{
    public class POS : STEntity
    {
        public Sucursal Sucursal { get; set; }
        public int Numero { get; set; }
        public Caja CajaAcumula { get; set; }
        /// <summary>
        /// A property separate from Sucursal; setting one does not change the other.
        /// </summary>
        public long IDSucursal { get; set; }
        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        public TrackableCollection<TipoDocumentoUsuario> TiposDocumentoUsuarios { get; set; } = new TrackableCollection<TipoDocumentoUsuario>();
    }
}
