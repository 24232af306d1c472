/*
 * Carries a rate, a taxed sale amount, a tax amount and a currency symbol; numbers start at zero.
 */
namespace MileLio.Commons.UI.Compras
{
	public class DetalleIVA
	{
		#region Atributos

		public decimal Tasa { get; set; }
		public decimal VentaGravada { get; set; }
		public decimal IVA { get; set; }
		public string MonedaSimbolo { get; set; }

		#endregion
		#region Constructores
		public DetalleIVA()
		{
			Tasa = 0;
			VentaGravada = 0;
			IVA = 0;
		}

		#endregion
	}
}
