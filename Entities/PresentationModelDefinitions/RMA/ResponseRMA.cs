namespace MileLio.Entities.PresentationModelDefinitions.RMA
{
    public class ResponseRMA
    {
    }
}
