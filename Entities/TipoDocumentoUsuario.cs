/*
 * An entity that references one document type besides its inherited ID.
 */
namespace MileLio.Entities
{
    public class TipoDocumentoUsuario : STEntity
    {
        public TipoDocumento TipoDocumento { get; set; }
    }
}
