/*
 * A barcode entity that shows itself as its CodigoBarras text.
 */
namespace MileLio.Entities
{
    public class CodigoBarra : STEntity
    {
        public string CodigoBarras { get; set; }

        public override string ToString()
        {
            return CodigoBarras;
        }
    }
}
