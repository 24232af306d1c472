/*
 * An address of a company with its type, kept both as TipoDireccion and as the integer tTipo. It
 * prints as the address text, or as null when there is no address.
 */
namespace MileLio.Entities
{
    public class DatosEmpresaDireccion : STEntity
    {
        public Direccion Direccion { get; set; }
        public TipoDireccion TipoDireccion { get; set; }
        public int tTipo { get; set; }
        public long IDDireccion { get; set; }

        /// <summary>
        /// Shallow copy, so the clone shares the same Direccion object.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Direccion?.ToString();
        }
    }
}
