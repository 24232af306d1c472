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
        public List<TuplaCategoriaValor> ValoresCategorias { get; set; }

        public TuplaCategoriaValor GetValorCategoria(long idCategoria)
        {
            return ValoresCategorias?.FirstOrDefault(x => x.IDCategoria == idCategoria);
        }
    }
}
