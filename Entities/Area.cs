namespace MileLio.Entities
{
    public class Area : STEntity
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
