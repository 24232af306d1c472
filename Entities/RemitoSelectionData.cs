using System.Collections.Generic;

namespace MileLio.Entities
{
    public class RemitoSelectionData : EntitySelectionData<Remito>
    {
        public string SerieYNroInterno { get; set; }
        public long IDMoneda { get; set; }
        public decimal TotalFinalIVAIncl { get; set; }
        public List<RemitoLineaSelectionData> Lineas { get; set; }

        public List<RemitoLineaSelectionData> LineasList => Lineas ?? new List<RemitoLineaSelectionData>();

        public class RemitoLineaSelectionData
        {
            public long IDSKUEmpresa { get; set; }
            public string CodigoSKU { get; set; }
            public double Cantidad { get; set; }
        }
    }
}
