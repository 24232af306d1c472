/*
 * A web order: the branch, delivery or pickup type, invoice ID, number of articles, pickup branch,
 * customer, order number, date, state, dispatcher and lines. It can be built empty or from the
 * branch, type, invoice ID, article count and pickup branch, with the remaining properties set
 * afterwards.
 */
using System;
using MileLio.Entities.OMS;

namespace MileLio.Entities
{
    public class OrdenWeb : STEntity
    {
        /// <summary>
        /// Leaves every property at its default, for example Lineas null and Type DELIVERY.
        /// </summary>
        public OrdenWeb()
        {
        }

        public OrdenWeb(Sucursal sucursal, OrderType type, long billID, int articleAmount, Sucursal pickupBranch)
        {
            Branch = sucursal;
            Type = type;
            BillID = billID;
            ArticleAmount = articleAmount;
            PickupBranch = pickupBranch;
        }

        /// <summary>
        /// Reads and writes the inherited ID.
        /// </summary>
        public long IDOrdenWeb { get => ID; set => ID = value; }

        public Sucursal Branch { get; set; }
        public OrderType Type { get; set; }
        public long BillID { get; set; }
        public int ArticleAmount { get; set; }
        public Sucursal PickupBranch { get; set; }
        public string Observation { get; set; }
        public Cliente Client { get; set; }

        /// <summary>The shop's number of the order.</summary>
        public string NroOrdenWeb { get; set; }
        public DateTime Fecha { get; set; }
        public OrdenWebEstado Estado { get; set; }
        public string Despachante { get; set; }
        /// <summary>
        /// Not initialized, so it is null unless assigned.
        /// </summary>
        public TrackableCollection<OrdenWebLinea> Lineas { get; set; }
    }
}
