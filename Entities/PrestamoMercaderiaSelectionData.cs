/*
 * A row for a goods loan: date, customer, branch, currency and SKU IDs, an optional unit price,
 * comments, a SKU row, the branch logo bytes and a list of SKU rows.
 */
using System;
using System.Collections.Generic;

namespace MileLio.Entities
{
    public class PrestamoMercaderiaSelectionData : EntitySelectionData<PrestamoMercaderia>
    {
        public DateTime Fecha { get; set; }
        public long IDCliente { get; set; }
        public long IDSucursal { get; set; }
        public long IDMoneda { get; set; }
        public long IDSKUEmpresa { get; set; }
        /// <summary>
        /// Null when no price is set.
        /// </summary>
        public decimal? PrecioUnitario { get; set; }
        public string Comentarios { get; set; }
        /// <summary>
        /// A property separate from IDSKUEmpresa and LstSKUEmpresa; nothing here keeps them
        /// consistent with each other.
        /// </summary>
        public SKUEmpresaSelectionData SKUEmpresa { get; set; }
        public byte[] LogoSucursal { get; set; }
        public List<SKUEmpresaSelectionData> LstSKUEmpresa { get; set; }
    }
}
