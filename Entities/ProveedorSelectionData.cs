/*
 * Selection row for a Proveedor that keeps its codes and name but leaves out RazonSocial and
 * DatosEmpresa.
 */
namespace MileLio.Entities
{
    public class ProveedorSelectionData : EntitySelectionData<Proveedor>
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string NumRegImpositivo { get; set; }
        public string NroContabilidad { get; set; }
    }
}
