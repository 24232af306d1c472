namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class ResponseRMA
    {
        /// <summary>What the service answered (for the collectors' API, the address of the shipping label).</summary>
        public string Resultado { get; set; }

        public override string ToString()
        {
            return Resultado;
        }
    }
}
