/*
 * Selection row for a branch holding only its name, which ToString returns.
 */
namespace MileLio.Entities
{
    public class SucursalSelectionData : EntitySelectionData<Sucursal>
    {
        public string Nombre { get; set; }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
