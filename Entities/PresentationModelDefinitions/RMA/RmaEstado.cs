namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class RmaEstado
    {
        public long IdEstado { get; set; }
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Color { get; set; }
        public int EstadoMadre { get; set; }
        public int PtajeProceso { get; set; }
    }
}
