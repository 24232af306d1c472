using System;

namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    /// <summary>A row of the returns list (its grid shows every property).</summary>
    public class RMASelection
    {
        public long Id { get; set; }
        public DateTime FechaRma { get; set; }
        public string Cliente { get; set; }
        public string Producto { get; set; }
        public int Cantidad { get; set; }
        public string Estado { get; set; }
    }
}
