using MileLio.Common.BL.Model;
using MileLio.Commons.Utils;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Labels of the actions that settle a difference between the units sent and received on a
    /// delivery note line.
    /// </summary>
    public class AccionesDiferenciasRemitoLabelConverter : EnumLabelConverter
    {
        /// <summary>
        /// Values and labels are paired by index.
        /// </summary>
        public static readonly ArticuloRemito.AccionesDiferenciasRemito[] Values = new[]
        {
            ArticuloRemito.AccionesDiferenciasRemito.AjustarStock,
            ArticuloRemito.AccionesDiferenciasRemito.GenerarNC,
            ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion,
            ArticuloRemito.AccionesDiferenciasRemito.GenerarND,
            ArticuloRemito.AccionesDiferenciasRemito.DevolverSobranteMail,
            ArticuloRemito.AccionesDiferenciasRemito.DevolverFaltanteMail
        };

        private static readonly string[] labels = new[]
        {
            "Ajustar stock",
            "Generar nota de crédito",
            "Generar remito de devolución",
            "Generar nota de débito",
            "Devolver el sobrante (aviso por correo)",
            "Reclamar el faltante (aviso por correo)"
        };

        public override string[] Labels => labels;
    }
}
