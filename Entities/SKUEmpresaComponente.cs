/*
 * One component SKUEmpresa and its quantity, as held in SKUEmpresa.Componentes.
 */
namespace MileLio.Entities
{
    public class SKUEmpresaComponente : STEntity
    {
        public SKUEmpresa Componente { get; set; }
        public double Cantidad { get; set; }
    }
}
