namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class RMASelection
    {
        public long Id { get; set; }
    }
}
