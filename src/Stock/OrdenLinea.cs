/*
 * Wraps one order line (OrdenSKU) for WPF binding and tracks how much of it has been received
 * across the order's partial deliveries. Two dictionaries share the same date-string keys: one
 * holds each delivery's quantity, the other its delivery SKU record. SetCantNoReg recalculates the
 * unregistered quantity after every change. Scanned units build up in Recibido through
 * AddEntregaCantidad and are then moved into one delivery by LoadEntregaParcial. Setting
 * IsAddingCant raises a highlight flag that a five-second dispatcher timer clears.
 */
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace MileLio.Commons.UI.Stock
{
	public class OrdenLinea : INotifyPropertyChanged
	{
		public OrdenSKU Linea { get; set; }
		public int Cantidad
		{
			get { return (int)Linea.Cantidad; }
			set
			{
				Linea.Cantidad = value;
				SetCantNoReg();
				Notify("Cantidad");
			}
		}
		public int CantNoRegistrada { get; set; }

		public int CantRegistrada
		{
			get { return Cantidad - CantNoRegistrada; }
		}

		public decimal PrecioSinIva
		{
			get { return Linea.PrecioUnitario; }
			set
			{
				Linea.PrecioUnitario = value;
				Notify("PrecioSinIva");
			}
		}

		public decimal PrecioIVAInc
		{
			get { return Linea.PrecioUnitario * (decimal.One + (decimal)Linea.SKUEmpresa.ProductoEmpresa.Impuesto.Tasa / 100); }
			set
			{
				Linea.PrecioUnitario = value / (decimal.One + (decimal)Linea.SKUEmpresa.ProductoEmpresa.Impuesto.Tasa / 100);
				Notify("PrecioIVAInc");
			}
		}
		private bool EsRemitoIngreso;

		public int ScanOrden { get; set; }

		public int CantYaRecibida { get; set; }

		public int Pendiente { get { return Cantidad - CantYaRecibida; } }

		private int recibido;

		public int Diferencia
		{
			get { return Pendiente - Recibido; }
		}
		public int Recibido
		{
			get { return recibido; }
			set
			{
				recibido = value;
				SetCantNoReg();
			}
		}
		Dictionary<string, int> EntregasParciales = new Dictionary<string, int>();
		Dictionary<string, OrdenEntregaParcialSKU> EntregasParcialesSKUs = new Dictionary<string, OrdenEntregaParcialSKU>();
		DispatcherTimer cantHighlight = new DispatcherTimer();
		private static int ScanCount = 1;

		public OrdenLinea(OrdenSKU sku, Orden orden, bool setCantidadFromOrdenSKU, bool remitoIngreso)
		{
			// Setting Recibido runs SetCantNoReg while Linea is still null, so SetCantNoReg must
			// fall back to zero for Cantidad here.
			Recibido = 0;
			ScanOrden = 0;
			EsRemitoIngreso = remitoIngreso;
			Linea = sku;
			CantNoRegistrada = (int)sku.Cantidad;
			cantHighlight.Interval = TimeSpan.FromSeconds(5);
			cantHighlight.Tick += cantHighlight_Tick;
			foreach (var entrega in orden.EntregasParciales)
			{
				// Keys use this millisecond format, so callers must pass date strings in exactly
				// this format. Two deliveries with the same timestamp would make Add throw.
				var key = entrega.FechaEstimadaEntrega.Value.ToString("dd/MM/yyyy HH:mm:ss.fff");
				var cant = 0;
				var aSKU = entrega.SKUsDictionary.GetValue(sku.SKUEmpresa.ID, null);
				if (setCantidadFromOrdenSKU)
				{
					if (aSKU != null)
						cant = (int)aSKU.CantEntregada;
				}
				EntregasParciales.Add(key, cant);
				if (aSKU == null)
					aSKU = new OrdenEntregaParcialSKU
					{
						EntregaParcial = entrega,
						SKUEmpresa = sku.SKUEmpresa,
					};
				EntregasParcialesSKUs.Add(key, aSKU);
			}
			SetCantNoReg();
			// Recibido is 0 at this point, so CantYaRecibida is the sum of the existing delivery
			// quantities. For a remito de ingreso it is the full Cantidad, because
			// CantNoRegistrada is 0.
			CantYaRecibida = Cantidad - CantNoRegistrada;
		}

		/// <summary>
		/// Moves the scanned Recibido into the delivery at fecha, adding it to both the estimated
		/// and delivered amounts. CantNoRegistrada stays the same because the units only move from
		/// Recibido into the sum. Throws if fecha is not a key.
		/// </summary>
		public void LoadEntregaParcial(string fecha)
		{
			EntregasParciales[fecha] += Recibido;
			EntregasParcialesSKUs[fecha].CantEstimada = EntregasParcialesSKUs[fecha].CantEstimada + Recibido;
			EntregasParcialesSKUs[fecha].CantEntregada = EntregasParcialesSKUs[fecha].CantEntregada + Recibido;
			Recibido = 0;
			SetCantNoReg();
			Notify("Cantidad");
			Notify("CantNoRegistrada");
			Notify("Recibido");
			Notify("CantRegistrada");
			Notify("Diferencia");
		}

		public void SetRecepcionadoCompleto(string fecha)
		{
			// Makes Diferencia zero by receiving exactly what is still pending.
			Recibido = Pendiente;
			SetCantNoReg();
			Notify("Cantidad");
			Notify("CantNoRegistrada");
			Notify("CantRegistrada");
			Notify("Recibido");
			Notify("Diferencia");
		}

		public void AddEntregaCantidad(string fecha, int cantidad)
		{
			Recibido += cantidad;
			// ScanCount is static, so scan order is shared across all lines: the most recently
			// scanned line gets the highest number.
			ScanOrden = ScanCount++;
			SetCantNoReg();
			Notify("Cantidad");
			Notify("CantNoRegistrada");
			Notify("Recibido");
			Notify("CantRegistrada");
			Notify("Diferencia");
			Notify("ScanOrden");
			Notify("IsAddingCant");
		}

		/// <summary>
		/// Replaces the delivery's quantity and throws away any unloaded Recibido.
		/// </summary>
		public void SetEntregaCantidad(string fecha, int cantidad)
		{
			Recibido = 0;
			EntregasParciales[fecha] = cantidad;
			EntregasParcialesSKUs[fecha].CantEstimada = cantidad;
			SetCantNoReg();
		}

		public int GetEntregaCantidad(string fecha)
		{
			if (!EntregasParciales.ContainsKey(fecha))
				return 0;
			return EntregasParciales[fecha];
		}

		public void EntregaParcialAdded(string fecha, OrdenEntregaParcial entrega)
		{
			if (!EntregasParciales.ContainsKey(fecha))
				EntregasParciales.Add(fecha, 0);
			if (!EntregasParcialesSKUs.ContainsKey(fecha))
				EntregasParcialesSKUs.Add(fecha, new OrdenEntregaParcialSKU
				{
					EntregaParcial = entrega,
					SKUEmpresa = Linea.SKUEmpresa
				});
		}
		public void EntregaParcialRemoved(string fecha)
		{
			if (EntregasParciales.ContainsKey(fecha))
				EntregasParciales.Remove(fecha);
			if (EntregasParcialesSKUs.ContainsKey(fecha))
				EntregasParcialesSKUs.Remove(fecha);
			SetCantNoReg();
		}

		public void FechaEntregaChanged(string original, string value)
		{
			// Values are read before EntregaParcialRemoved deletes the old key, then stored again
			// under the new key.
			var cant = EntregasParciales[original];
			var sku = EntregasParcialesSKUs[original];
			EntregaParcialRemoved(original);
			EntregasParciales.Add(value, cant);
			EntregasParcialesSKUs.Add(value, sku);
			SetCantNoReg();
		}

		/// <summary>
		/// With Cantidad 10, deliveries of 3 and 2 and Recibido 1, the result is 10 - 5 - 1 = 4.
		/// </summary>
		private void SetCantNoReg()
		{
			if (EsRemitoIngreso)
				CantNoRegistrada = 0;
			else
			{
				var otros = 0;
				foreach (var pair in EntregasParciales)
					otros += pair.Value;
				CantNoRegistrada = (Linea != null ? Cantidad : 0) - otros - Recibido;
			}
			Notify("CantNoRegistrada");
		}

		bool _IsAddingCant = false;
		public bool IsAddingCant
		{
			get { return _IsAddingCant; }
			set
			{
				_IsAddingCant = value;
				Notify("IsAddingCant");
				cantHighlight.Start();
			}
		}

		void cantHighlight_Tick(object sender, EventArgs e)
		{
			cantHighlight.Stop();
			// Sets the field directly because the setter would start the timer again.
			_IsAddingCant = false;
			Notify("IsAddingCant");
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void Notify(string prop)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}
	}
}
