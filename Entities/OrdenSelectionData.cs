using System.Collections.Generic;

namespace MileLio.Entities
{
    public class OrdenSelectionData : EntitySelectionData<Orden>
    {
        public List<OrdenLineaSelectionData> Lineas { get; set; }

        public class OrdenLineaSelectionData
        {
            public long IDSKUEmpresa { get; set; }
            public double Cantidad { get; set; }
        }
    }
}
