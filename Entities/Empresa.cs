/*
 * A company with its currency, branches, names, commercial group, default tax and identity
 * document types and tax number. IDMonedaLocal is set separately from Moneda, and this class does
 * not keep them in step.
 */
namespace MileLio.Entities
{
    public class Empresa : STEntity
    {
        public Moneda Moneda { get; set; }
        public TrackableCollection<Sucursal> Sucursales { get; set; }
        public string Nombre { get; set; }
        public string RazonSocial { get; set; }
        public GrupoComercial GrupoComercial { get; set; }
        public TipoRegistroImpositivo TipoDocumentoRegImpositivoDefault { get; set; }
        public long IDMonedaLocal { get; set; }
        public TipoDocumentoIdentidad TipoDocumentoIdentidadDefault { get; set; }
        public string NroRegImpositivo { get; set; }
    }
}
