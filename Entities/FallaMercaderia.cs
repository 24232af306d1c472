/*
 * A defect recorded for goods: its description and the kind of defect, TipoFalla.
 */
namespace MileLio.Entities
{
    public class FallaMercaderia : STEntity
    {
        public string Falla { get; set; }
        public TipoFalla TipoFalla { get; set; }
    }
}
