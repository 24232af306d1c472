/*
 * A search row for price lists, built from a ListaPrecio by CreateSelectionDataFromEntity, which
 * copies the ID, name, description and type and flattens the currency into its name and symbol.
 */
using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    public class ListaPrecioSelectionData : EntitySelectionData<ListaPrecio>
    {
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Moneda { get; set; }
        public string MonedaSimbolo { get; set; }
        public TipoListaPrecios TipoListaPrecios { get; set; }

        /// <summary>
        /// Casts without a check, so an entity of another type throws InvalidCastException, and a
        /// null entity throws NullReferenceException once its ID is read.
        /// </summary>
        public override EntitySelectionData CreateSelectionDataFromEntity(ISTEntity entity)
        {
            var lista = (ListaPrecio)entity;
            return new ListaPrecioSelectionData
            {
                ID = lista.ID,
                Nombre = lista.Nombre,
                Descripcion = lista.Descripcion,
                Moneda = lista.Moneda?.Nombre,
                MonedaSimbolo = lista.Moneda?.Simbolo,
                TipoListaPrecios = lista.TipoListaPrecios
            };
        }
    }
}
