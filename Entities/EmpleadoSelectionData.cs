namespace MileLio.Entities
{
    public class EmpleadoSelectionData : EntitySelectionData<Cliente>
    {
        public bool EsVendedorMayorista { get; set; }
    }
}
