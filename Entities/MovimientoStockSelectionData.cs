/*
 * A row of the stock movements search: the SKU with its size, quality and category values, plus
 * the date, quantity, movement type, depot, document and comments. GetValorCategoria picks one
 * category value out of the list by category ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileLio.Entities
{
    public class MovimientoStockSelectionData : EntitySelectionData
    {
        public string SKU { get; set; }
        public string Talle { get; set; }
        public string CalidadSKU { get; set; }
        public bool EsSaldoSKU { get; set; }
        /// <summary>
        /// Entries are matched on IDCategoria by GetValorCategoria.
        /// </summary>
        public List<TuplaCategoriaValor> ValoresCategorias { get; set; }

        public long IDSKUEmpresa { get; set; }
        public DateTime Fecha { get; set; }
        public double Cantidad { get; set; }
        public string TipoMovimiento { get; set; }
        public string Deposito { get; set; }
        public string Documento { get; set; }
        public string Comentarios { get; set; }

        /// <summary>
        /// Returns the first entry whose IDCategoria matches, or null when the list is null or
        /// nothing matches; with entries for categories 3 and 7, asking for 5 gives null.
        /// </summary>
        public TuplaCategoriaValor GetValorCategoria(long idCategoria)
        {
            return ValoresCategorias?.FirstOrDefault(x => x.IDCategoria == idCategoria);
        }
    }
}
