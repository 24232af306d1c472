/*
 * A supplier entity with its codes, names, tax registration and company data; ToString returns
 * Nombre, so anything that displays the object shows the supplier's name.
 */
namespace MileLio.Entities
{
    public class Proveedor : STEntity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string NumRegImpositivo { get; set; }
        public string NroContabilidad { get; set; }
        public string RazonSocial { get; set; }
        public DatosEmpresa DatosEmpresa { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
