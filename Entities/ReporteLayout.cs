/*
 * A named report layout of one TipoReporte, exposed through IReporteLayout. IDReporteLayout is an
 * alias of the inherited ID, and ToString shows Nombre.
 */
using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    public class ReporteLayout : STEntity, IReporteLayout
    {
        public long IDReporteLayout { get => ID; set => ID = value; }

        public string Nombre { get; set; }

        public string Layout { get; set; }

        public TipoReporte TipoReporte { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
