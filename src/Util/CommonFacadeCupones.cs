using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using DevExpress.XtraReports.UI;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The facade calls of the discount coupons that carry their report: BL (netstandard, no
    /// WPF) keeps and mails the coupon, these lay it out in the report suite.
    /// </summary>
    public static class CommonFacadeCupones
    {
        /// <summary>The customer's (or the e-mail's) latest coupon with its report; null when there is none.</summary>
        public static Tuple<CuponPromo, XtraReport> GetUltimoCupon(this CommonFacade facade, EntityID<Cliente> cliente, string email)
        {
            var cupon = facade.GetUltimoCuponPromo(cliente, email);
            return cupon == null ? null : Tuple.Create(cupon, ReporteCupon(cupon));
        }

        /// <summary>A new coupon for the customer, addressed to its e-mail, with its report.</summary>
        public static Tuple<CuponPromo, XtraReport> GenerarCuponDescuento(this CommonFacade facade, ClienteRetail cliente)
        {
            var cupon = facade.GenerarCuponPromo(cliente);
            return Tuple.Create(cupon, ReporteCupon(cupon));
        }

        /// <summary>Writes the coupon's report to a file of the outgoing mail folder and mails the coupon with it.</summary>
        public static void EnviarCuponMail(this CommonFacade facade, CuponPromo cupon, XtraReport reporte, MailConfiguration configuracion, Action<AsyncCompletedEventArgs> completado)
        {
            var ruta = Path.Combine(ApplicationHelper.GetMailsToSendFolder(), "Cupon_" + cupon.Codigo + ".pdf");
            reporte.ExportToPdf(ruta);
            facade.EnviarCuponMail(cupon, ruta, configuracion, completado);
        }

        private static XtraReport ReporteCupon(CuponPromo cupon)
        {
            var reporte = new XtraReport();
            var encabezado = reporte.Bands[BandKind.TopMargin].Controls;
            encabezado.Add(new XRLabel { Text = "Cupón de descuento " + cupon.Codigo });
            encabezado.Add(new XRLabel { Text = "Emitido: " + cupon.FechaEmision.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) });
            reporte.DataSource = new List<CuponPromo> { cupon };
            reporte.RequestParameters = false;
            return reporte;
        }
    }
}
