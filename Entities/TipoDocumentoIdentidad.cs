/*
 * An identity-document type with a name and an input mask.
 */
namespace MileLio.Entities
{
    public class TipoDocumentoIdentidad : STEntity
    {
        public string Nombre { get; set; }
        public string Mascara { get; set; }
    }
}
