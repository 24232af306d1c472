/*
 * A branch with its priority for the order system, as a search row.
 */
namespace MileLio.Entities
{
    public class PrioridadesOMSSelectionData : EntitySelectionData
    {
        /// <summary>
        /// Reads and writes the inherited ID, so the row's ID is the branch ID.
        /// </summary>
        public long IdSucursal { get => ID; set => ID = value; }

        public string Nombre { get; set; }
        public int Prioridad { get; set; }
    }
}
