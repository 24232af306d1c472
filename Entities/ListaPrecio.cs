/*
 * A price list with its name, description, currency, type, creation date and whether it is active.
 */
using System;

namespace MileLio.Entities
{
    public class ListaPrecio : STEntity
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public Moneda Moneda { get; set; }
        public TipoListaPrecios TipoListaPrecios { get; set; }
        public DateTime FechaCreacion { get; set; }
        public bool Activa { get; set; }

        /// <summary>
        /// Shows the list by its name wherever it is turned into text, such as a combo box; a null
        /// Nombre gives null.
        /// </summary>
        public override string ToString()
        {
            return Nombre;
        }
    }
}
