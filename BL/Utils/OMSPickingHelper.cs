using System.Collections.Generic;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Entities;

namespace MileLio.Common.BL.Utils
{
    /// <summary>The scanning of the articles of web order lines while they are picked to be reserved.</summary>
    public static class OMSPickingHelper
    {
        /// <summary>
        /// Counts one unit of the article with that barcode (or internal code) on the first of the
        /// lines that still lacks units of it; a line is selected once all its units were scanned.
        /// A code of no line, or of lines already complete, is refused.
        /// </summary>
        public static void ScanArticle(IEnumerable<OrdenWebLineaSelectionData> lineas, string codigo)
        {
            var buscado = codigo?.Trim();
            if (string.IsNullOrEmpty(buscado))
                throw new BusinessException("Debe indicar el código del artículo.");
            var delArticulo = (lineas ?? Enumerable.Empty<OrdenWebLineaSelectionData>()).Where(l => TieneCodigo(l.SKUEmpresa, buscado)).ToList();
            if (delArticulo.Count == 0)
                throw new BusinessException($"El artículo {buscado} no está en las líneas de la orden.");
            var linea = delArticulo.FirstOrDefault(l => l.Escaneados < (l.Cantidad ?? 1));
            if (linea == null)
                throw new BusinessException($"Ya se escanearon todas las unidades del artículo {buscado}.");
            linea.Escaneados++;
            linea.Selected = linea.Escaneados >= (linea.Cantidad ?? 1);
        }

        private static bool TieneCodigo(SKUEmpresaSelectionData sku, string codigo)
        {
            if (sku == null)
                return false;
            return string.Equals(sku.CodigoInterno?.Trim(), codigo, System.StringComparison.OrdinalIgnoreCase)
                || (sku.CodigosBarra ?? new List<System.Tuple<string, bool>>()).Any(c => string.Equals(c.Item1?.Trim(), codigo, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
