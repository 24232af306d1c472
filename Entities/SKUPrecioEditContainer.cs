using System.Collections.Generic;
using System.Linq;

namespace MileLio.Entities
{
    /// <summary>
    /// The prices of one SKU, one per price list.
    /// </summary>
    public class SKUPrecioEditContainer
    {
        private readonly Dictionary<long, SKUPrecioEdit> _precios = new Dictionary<long, SKUPrecioEdit>();

        private readonly long _idSKUEmpresa;

        public SKUPrecioEditContainer(long idSKUEmpresa)
        {
            _idSKUEmpresa = idSKUEmpresa;
        }

        /// <summary>
        /// A later price for the same list replaces the earlier one.
        /// </summary>
        public void SetPrecio(long idListaPrecio, SKUPrecioEdit precio)
        {
            _precios[idListaPrecio] = precio;
        }

        /// <summary>
        /// Throws KeyNotFoundException, naming the SKU and the list, when the SKU has no price in
        /// that list.
        /// </summary>
        public SKUPrecioEdit GetPrecio(long idListaPrecio)
        {
            SKUPrecioEdit precio;
            if (!_precios.TryGetValue(idListaPrecio, out precio))
                throw new KeyNotFoundException("El SKU " + _idSKUEmpresa + " no tiene precio en la lista " + idListaPrecio);
            return precio;
        }

        /// <summary>
        /// The SKU's data, taken from its prices; null while it has none.
        /// </summary>
        public SKUEmpresaSelectionData GetSKUData()
        {
            SKUPrecioEdit precio = _precios.Values.FirstOrDefault();
            return precio != null ? precio.SKU : null;
        }
    }
}
