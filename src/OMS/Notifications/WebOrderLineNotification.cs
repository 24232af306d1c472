/*
 * Data holder describing one web order line for display: product, size and color, quantity,
 * tracking number, pickup branch, customer mail, origin site, and reservation and delivery-note
 * state. Three read-only properties build display captions from the stored values.
 */
namespace MileLio.Commons.UI.OMS.Notifications
{
    using MileLio.Common.BL;
    using MileLio.Common.BL.Model;
    using MileLio.Commons.Utils;
    using MileLio.Entities;
    using System;

    public class WebOrderLineNotification
    {
        public bool IsLegacyWebOrder { get; set; }
        public bool RemitoVisibility { get; set; }
        public Imagen Imagen { get; set; }
        public string MailCliente { get; set; }
        public string WebOrigen { get; set; }
        public bool ARemitir { get; set; }
        public string TalleYColor { get; set; }
        public string NumeroTracking { get; set; }
        /// <summary>
        /// Recomputed on every read; with NumeroTracking null the caption is just "Orden ".
        /// </summary>
        public string HeaderText => "Orden " + NumeroTracking;
        public string ProductName { get; set; }
        public string Talle { get; set; }
        public long IDOrdenWebLinea { get; set; }
        public long IDOrdenWeb { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// Built from SucursalRetiroNombre each time it is read, so it follows later changes to the
        /// branch name.
        /// </summary>
        public string SolicitadoString => "Solicitado en: " + SucursalRetiroNombre;
        public bool Reservado { get; set; }
        public int Cantidad { get; set; }
        public long IDRemito { get; set; }
        public string SucursalRetiroNombre { get; set; }
        /// <summary>
        /// With Cantidad 3 this yields "Cantidad: 3".
        /// </summary>
        public string CantidadString => String.Format("Cantidad: {0}", Cantidad);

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
