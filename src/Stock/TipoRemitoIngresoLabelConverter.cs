/*
 * Gives the base enum converter the labels for the two inbound remito types, in the same order as
 * the Values array.
 */
using MileLio.Commons.Utils;
using MileLio.Commons.Properties;

namespace MileLio.Commons.UI.Stock
{
	public class TipoRemitoIngresoLabelConverter : EnumLabelConverter
	{
		public static readonly TipoRemitoIngreso[] Values = new TipoRemitoIngreso[]
		{
			TipoRemitoIngreso.PROVEEDOR, TipoRemitoIngreso.DE_CLIENTE
		};

		static readonly string[] labels = new string[]
		{
			Enums.TipoRemitoExterno_DE_PROVEEDOR, Enums.TipoRemitoExterno_DE_CLIENTE
		};

		public override string[] Labels
		{
			get { return labels; }
		}
	}
}
