namespace MileLio.Entities
{
    public class DataImportFormat : STEntity
    {
        public string Nombre { get; set; }
    }
}
