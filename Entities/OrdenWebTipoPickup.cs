namespace MileLio.Entities
{
    public enum OrdenWebTipoPickup
    {
    }
}
