/*
 * Delivery or pickup; Pickup is another name for PICKUP, both equal to 1, while DELIVERY is 0.
 */
namespace MileLio.Entities.OMS
{
    public enum OrderType
    {
        DELIVERY,
        PICKUP,
        Pickup = PICKUP
    }
}
