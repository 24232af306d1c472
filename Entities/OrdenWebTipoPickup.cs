using MileLio.Entities.OMS;

namespace MileLio.Entities
{
    /// <summary>How the customer gets a web order, as the search screens name it; its values are those of OrderType.</summary>
    public enum OrdenWebTipoPickup
    {
        Envio = OrderType.DELIVERY,
        Retiro = OrderType.PICKUP
    }
}
