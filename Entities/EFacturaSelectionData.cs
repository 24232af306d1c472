using System.Collections.Generic;

namespace MileLio.Entities
{
    public class EFacturaSelectionData : EntitySelectionData
    {
        public string FEEMIRznSoc { get; set; }
        public long FEEMIRUCEmisor { get; set; }
        public string FEEMIDomFiscal { get; set; }
        public int FEIDDocTipoCFE { get; set; }
        public int FEIDDocFmaPago { get; set; }
        public string FETOTTpoMoneda { get; set; }
        public decimal FETOTMntTotal { get; set; }
        public decimal FETOTMntTotRetenido { get; set; }
        public string FEAdenda { get; set; }
        public CFEDataTipoCFE TipoCFEDescripcion { get; set; }
        public bool IsImportada { get; set; }
        public long? IDFacturaCompraImportada { get; set; }
        public List<EFacturaDetalleSelectionData> EFacturaDetalles { get; set; } = new List<EFacturaDetalleSelectionData>();

        /// <summary>
        /// What the dashboard does with the row: "importada" opens the imported purchase invoice,
        /// "resguardo" (CFE type 182) imports it as a withholding receipt, "importar" imports it.
        /// </summary>
        public string EFacturaAction => IsImportada ? "importada" : FEIDDocTipoCFE == 182 ? "resguardo" : "importar";
    }
}
