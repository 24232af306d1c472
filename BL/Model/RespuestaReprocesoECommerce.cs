namespace MileLio.Common.BL.Model
{
    /// <summary>What reprocessing an e-commerce order gave: its new state and why (the names are those the panel reads).</summary>
    public class RespuestaReprocesoECommerce
    {
        public string status { get; set; }
        public string mensaje { get; set; }
    }
}
