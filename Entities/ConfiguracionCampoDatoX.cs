/*
 * Field settings keyed by table and field name: a display text, a data type and DatosLov.
 */
namespace MileLio.Entities
{
    public class ConfiguracionCampoDatoX : STEntity
    {
        public string NombreTabla { get; set; }
        public string NombreCampo { get; set; }
        public string TextoMostrar { get; set; }
        public string TipoDatos { get; set; }
        public string DatosLov { get; set; }
    }
}
