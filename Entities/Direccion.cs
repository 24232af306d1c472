/*
 * A postal address with six extra Dato fields. It can tell whether it is empty, copy itself and
 * print itself as one line.
 */
using System.Linq;

namespace MileLio.Entities
{
    public class Direccion : STEntity
    {
        public long IDDireccion { get => ID; set => ID = value; }
        public string Calle { get; set; }
        public string Numero { get; set; }
        public string Apartamento { get; set; }
        public string Ciudad { get; set; }
        public string Localidad { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string CodigoPostal { get; set; }
        public string Dato1 { get; set; }
        public string Dato2 { get; set; }
        public string Dato3 { get; set; }
        public string Dato4 { get; set; }
        public string Dato5 { get; set; }
        public string Dato6 { get; set; }

        /// <summary>
        /// Only the eight address parts count: text in Dato1 to Dato6 does not make it non-empty,
        /// and whitespace-only parts count as empty.
        /// </summary>
        public bool IsEmpty => new[] { Calle, Numero, Apartamento, Ciudad, Localidad, Estado, Pais, CodigoPostal }.All(string.IsNullOrWhiteSpace);

        public object Clone()
        {
            // Shallow copy of every field, the ID included.
            return MemberwiseClone();
        }

        public override string ToString()
        {
            // Blank parts are dropped before each join, and Localidad comes before Ciudad: Calle
            // "Rivera", Numero "1200" and Ciudad "Montevideo" give "Rivera 1200, Montevideo".
            string calle = string.Join(" ", new[] { Calle, Numero, Apartamento }.Where(x => !string.IsNullOrWhiteSpace(x)));
            return string.Join(", ", new[] { calle, Localidad, Ciudad, Estado, Pais, CodigoPostal }.Where(x => !string.IsNullOrWhiteSpace(x)));
        }
    }
}
