namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    /// <summary>How many returns are in a stage (EstadoMadre) in a period.</summary>
    public class RmaResumenEstado
    {
        public int EstadoMadre { get; set; }
        public int Cantidad { get; set; }
    }
}
