namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    /// <summary>
    /// A state of the returns: its stage (EstadoMadre, 0 to 5), progress percentage and colour;
    /// an order closes in a final one (EsFinal).
    /// </summary>
    public class RmaEstado
    {
        public long IdEstado { get; set; }
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Color { get; set; }
        public int EstadoMadre { get; set; }
        public int PtajeProceso { get; set; }
        public bool EsFinal { get; set; }
    }
}
