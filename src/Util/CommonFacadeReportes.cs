using System.Globalization;
using DevExpress.XtraReports.UI;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The facade calls that return a report: BL (netstandard, no WPF) gives the data and these
    /// lay it out in the report suite.
    /// </summary>
    public static class CommonFacadeReportes
    {
        /// <summary>The report of a register closing: its session in the header, a row per counted value.</summary>
        public static XtraReport CreateCierreCajaReport(this CommonFacade facade, EntityID<ArqueoCaja> arqueo)
        {
            var datos = facade.GetDatosCierreCaja(arqueo);
            var report = new XtraReport();
            var encabezado = report.Bands[BandKind.TopMargin].Controls;
            encabezado.Add(new XRLabel { Text = "Cierre de caja " + datos.SerieNumero });
            encabezado.Add(new XRLabel { Text = $"{datos.Sucursal} - Caja {datos.Caja} - {datos.Usuario}" });
            if (datos.FechaApertura.HasValue)
                encabezado.Add(new XRLabel { Text = "Apertura: " + datos.FechaApertura.Value.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) });
            encabezado.Add(new XRLabel { Text = "Cierre: " + datos.FechaCierre.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) });
            encabezado.Add(new XRLabel { Text = "Ventas: " + datos.TotalVentasML.ToString("N2", CultureInfo.InvariantCulture) });
            encabezado.Add(new XRLabel { Text = "Diferencia: " + datos.MontoDiferencia.ToString("N2", CultureInfo.InvariantCulture) });
            if (!string.IsNullOrWhiteSpace(datos.Comentarios))
                encabezado.Add(new XRLabel { Text = datos.Comentarios });
            report.DataSource = datos.Valores;
            report.RequestParameters = false;
            return report;
        }
    }
}
