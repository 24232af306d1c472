/*
 * An entity that holds only an Orden value besides its inherited ID.
 */
namespace MileLio.Entities
{
    public class PromocionEnGrupo : STEntity
    {
        public int Orden { get; set; }
    }
}
