/*
 * Plain data holder for one web order line alert, carrying the product's image and name, the web
 * order line id and whether that line is reserved, each settable by any caller.
 */
namespace MileLio.Commons.UI.OMS.Notifications
{
    using MileLio.Common.BL;
    using MileLio.Common.BL.Model;
    using MileLio.Commons.Utils;
    using MileLio.Entities;
    using System;

    public class WebOrderLineAlertNotification
    {
        public Imagen Imagen { get; set; }
        public String ProductName { get; set; }
        public long IDOrdenWebLinea { get; set; }
        public bool Reservado { get; set; }

        public void Alert()
        {
        }

        public void ReservarClick()
        {
        }

        public void VerRemitoAsociado()
        {
        }
    }
}
