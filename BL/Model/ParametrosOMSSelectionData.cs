namespace MileLio.Common.BL.Model
{
    /// <summary>
    /// The web order parameters that the OMS parameters screen writes in Parametros_OMS; an ID is
    /// null when the parameter is not set.
    /// </summary>
    public class ParametrosOMSSelectionData
    {
        public long? IDSucursalAbast { get; set; }
        public long? IDSucursalRetiro { get; set; }
        public long? IDTipoDocRemito { get; set; }
        public string MailAdmin { get; set; }
        public long? IDReporte { get; set; }
        public bool FacturarAlIniciarProceso { get; set; }
    }
}
