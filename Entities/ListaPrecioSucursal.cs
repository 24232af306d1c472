using System;

namespace MileLio.Entities
{
    public class ListaPrecioSucursal : STEntity
    {
        public long IDSucursal { get; set; }
        public ListaPrecio ListaPrecio { get; set; }
        public DateTime? FechaDesde { get; set; }
        public DateTime? FechaHasta { get; set; }
        public int Orden { get; set; }

        /// <summary>In force now: between FechaDesde and FechaHasta, a missing date leaving that end open.</summary>
        public bool Vigente => (FechaDesde == null || FechaDesde <= DateTime.Now) && (FechaHasta == null || FechaHasta >= DateTime.Now);
        public int Ordenbusqueda => Orden;
    }
}
