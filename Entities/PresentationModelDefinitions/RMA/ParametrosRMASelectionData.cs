/*
 * The settings the returns screens use: the technical service branch and billing POS as typed IDs,
 * and the billing document type and the label and RMA report IDs as plain longs.
 */
using MileLio.Commons.Utils;

namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class ParametrosRMASelectionData
    {
        public EntityID<Sucursal> IDSucursalServicioTecnico { get; set; }
        public EntityID<POS> IDPosFacturacion { get; set; }
        public long IDTipoDocFacturacion { get; set; }
        public long IDReporteEtiqueta { get; set; }
        public long IDReporteRMA { get; set; }
    }
}
