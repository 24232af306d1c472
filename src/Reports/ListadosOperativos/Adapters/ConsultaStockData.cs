/*
 * Carries the header, filters and SKU rows of a general stock query for printing. The filter
 * values are plain texts ready to print.
 */
using System;
using System.Collections.Generic;
using MileLio.Entities;

namespace MileLio.Reports.ListadosOperativos.Adapters
{
    /// <summary>The general stock query as printed: where and when, the filter used and its SKUs.</summary>
    public class ConsultaStockData
    {
        /// <summary>
        /// When the query was run.
        /// </summary>
        public DateTime Fecha { get; set; }

        public string Empresa { get; set; }

        public string Sucursal { get; set; }

        public string Deposito { get; set; }

        public string FilterCodigoProducto { get; set; }

        public string FilterCodigoBarras { get; set; }

        public string FilterNombreProducto { get; set; }

        public string FilterBusquedaTodosLosCampos { get; set; }

        /// <summary>
        /// Whether inactive items were included in the query.
        /// </summary>
        public bool FilterIncluirInactivos { get; set; }

        public string FilterUnidadGestion { get; set; }

        /// <summary>Category name and value of each category filter.</summary>
        public List<KeyValuePair<string, string>> FilterValoresCategoria { get; set; }

        public string FilterTemporada { get; set; }

        public string FilterTalle { get; set; }

        public string FilterCalidad { get; set; }

        /// <summary>
        /// Whether prices are printed; ListaPrecios is the price list they come from.
        /// </summary>
        public bool IncludePrecios { get; set; }

        public ListaPrecioSelectionData ListaPrecios { get; set; }

        /// <summary>
        /// The rows printed, one per SKU with its stock.
        /// </summary>
        public List<ConsultaStockSKUData> SKUs { get; set; }
    }
}
