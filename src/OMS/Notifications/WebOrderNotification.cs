/*
 * Data holder for one web order awaiting pickup: identifiers, client name and mail, article count,
 * notes, dispatcher and pickup type. It also has a Selected flag that the massive pickup popup
 * toggles. Caption properties compose display text from those values.
 */
using System;
using MileLio.Entities;
using System.Windows;
using MileLio.Common.BL;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.OMS.Notifications
{
    public class WebOrderNotification
    {

        public bool IsLegacyWebOrder { get; set; }

        /// <summary>
        /// Plain auto-property with no change notification, so grids showing it must be refreshed
        /// after it changes.
        /// </summary>
        public bool Selected { get; set; }
        public long OrderId { get; set; }
        public long InvoiceId { get; set; }
        public string Client { get; set;}
        public bool AlreadyNotified { get; set; }
        public string ClientMail { get; set; }
        public string ClientString => "Cliente: " + Client;
        public int ArticleAmount { get; set; }
        public string Observations { get; set; }
        public string Despachante { get; set; }
        public OrdenWebTipoPickup Tipo {get;set;}
        public string OrderIdString
        {
            get {
                // Uses OrderNumber, not the numeric OrderId; with OrderNumber "A12" it returns
                // "Orden A12".
                return "Orden " + OrderNumber;
            }
        }
        public string OrderNumber { get; set; }
        public string ArticleAmountString
        {
            get
            {
                return String.Format("Cantidad de articulos: {0}" , ArticleAmount);
            }
        }
       
        public void VerArticulos()
        {
         

        }
        public void ConfirmarRetiro()
        {
         
        }
    }
}
