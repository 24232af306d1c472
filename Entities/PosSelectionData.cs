/*
 * A search row for points of sale that shows its Nombre when turned into text; a null Nombre gives
 * null.
 */
namespace MileLio.Entities
{
    public class PosSelectionData : EntitySelectionData<POS>
    {
        public string Nombre { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
