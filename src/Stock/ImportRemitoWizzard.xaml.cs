/*
 * Collects the header values for importing a remito (series, number, origin and destination
 * Sucursal and Deposito, and date) through bound properties. The constructor loads every Sucursal
 * with its Depositos and Empresa, then hides each field named in a comma-separated list. Choosing
 * an origin or destination Sucursal reloads that side's Deposito list, keeping only that
 * Sucursal's entries sorted by Nombre, and notifies the binding. Confirm sets CasoResult to true
 * and closes the window; cancel only sets it to false.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
    public partial class ImportRemitoWizzard : CasoUso
    {
		public List<Sucursal> SucursalesLookup { get; set; }

		public List<Deposito> DepositosOrigenLookup { get; set; }

		public List<Deposito> DepositosDestinoLookup { get; set; }

		public string SelectedSerieDocumento { get; set; }

		public string SelectedNumeroDocumento { get; set; }

		public Sucursal SelectedSucursalOrigen { get; set; }

		public Deposito SelectedDepositoOrigen { get; set; }

		public Sucursal SelectedSucursalDestino { get; set; }

		public Deposito SelectedDepositoDestino { get; set; }

		public DateTime SelectedFechaDocumento { get; set; }

		public Visibility NumeroDocumentoVisible { get; set; }

		public Visibility SucursalOrigenVisible { get; set; }

		public Visibility DepositoOrigenVisible { get; set; }

		public Visibility SucursalDestinoVisible { get; set; }

		public Visibility DepositoDestinoVisible { get; set; }

		public Visibility FechaDocumentoVisible { get; set; }

		public string NumeroDocumentoFieldName = "NumeroDocumento";
		public string SucursalOrigenFieldName = "SucursalOrigen";
		public string DepositoOrigenFieldName = "DepositoOrigen";
		public string SucursalDestinoFieldName = "SucursalDestino";
		public string DepositoDestinoFieldName = "DepositoDestino";
		public string FechaDocumentoFieldName = "FechaDocumento";

		public ImportRemitoWizzard(IIPointApp app, string fields) : base(app)
        {
            InitWindow();
			string[] fieldsArray = fields.Split(',');
			// Matching is exact on the split pieces with no trimming, so "NumeroDocumento,
			// FechaDocumento" hides the number field but leaves the date visible, because the
			// second piece is " FechaDocumento". A null fields argument throws at the Split.
			NumeroDocumentoVisible = fieldsArray.Contains(NumeroDocumentoFieldName) ? Visibility.Collapsed : Visibility.Visible;
			SucursalOrigenVisible = fieldsArray.Contains(SucursalOrigenFieldName) ? Visibility.Collapsed : Visibility.Visible;
			DepositoOrigenVisible = fieldsArray.Contains(DepositoOrigenFieldName) ? Visibility.Collapsed : Visibility.Visible;
			SucursalDestinoVisible = fieldsArray.Contains(SucursalDestinoFieldName) ? Visibility.Collapsed : Visibility.Visible;
			DepositoDestinoVisible = fieldsArray.Contains(DepositoDestinoFieldName) ? Visibility.Collapsed : Visibility.Visible;
			FechaDocumentoVisible = fieldsArray.Contains(FechaDocumentoFieldName) ? Visibility.Collapsed : Visibility.Visible;
            // These auto-properties raise no change notification, so they are all assigned before
            // InitializeComponent builds the bindings that read them.
            InitializeComponent();
        }

        private void InitWindow()
        {
			SucursalesLookup = Facade.GetAllObject<Sucursal>(_QueryHelper, true,
				x => x.Depositos,
				x => x.Empresa);

		}

        public override System.Windows.FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        private void BtnConfirmar_Click(object sender, RoutedEventArgs e)
        {
            IsModificationControlEnabled = false;
			CasoResult = true;
            ConfirmOnCancel = false;
            // IsModificationControlEnabled and ConfirmOnCancel are both set to false before Close
            // is called.
            Close(null);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
			// Only records the result; this handler does not call Close itself.
			CasoResult = false;
		}

		private void SucursalOrigen_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					// The filter below reads SelectedSucursalOrigen, so that bound property must
					// already hold the new selection when this handler runs.
					if(CmbSucursalOrigen.SelectedItem == null)
						DepositosOrigenLookup = null;
					else
					{
						// Every Deposito is fetched and then filtered in memory by IDSucursal. A
						// new list is built each time rather than the old one being changed.
						DepositosOrigenLookup = new List<Deposito>();
						DepositosOrigenLookup.AddRange(
							Facade.GetAllObject<Deposito>(_QueryHelper, true)
								.Where(x => x.IDSucursal == SelectedSucursalOrigen.ID)
								.OrderBy(x => x.Nombre));
					}
					if (DepositosOrigenLookup == null)
					{
						// With no Sucursal chosen, the Deposito selection is cleared too, so it
						// cannot point at a Deposito from the previous list.
						CmbDepositoOrigen.SelectedIndex = -1;
					}
					// The property is a plain auto-property, so the combo box sees the replaced
					// list only through this explicit notification.
					RaisePropertyChanged<ImportRemitoWizzard>(this, x => x.DepositosOrigenLookup);
				}
			}
			catch (Exception ex)
			{
				// Errors, including a failed fetch, are reported here and not passed on to the
				// caller.
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// Works the same way as the origin handler, but for the destination combo boxes and
		/// DepositosDestinoLookup.
		/// </summary>
		private void SucursalDestino_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursor())
				{
					if (CmbSucursalDestino.SelectedItem == null)
						DepositosDestinoLookup = null;
					else
					{
						DepositosDestinoLookup = new List<Deposito>();
						DepositosDestinoLookup.AddRange(
							Facade.GetAllObject<Deposito>(_QueryHelper, true)
								.Where(x => x.IDSucursal == SelectedSucursalDestino.ID)
								.OrderBy(x => x.Nombre));
					}
					if (DepositosDestinoLookup == null)
					{
						CmbDepositoDestino.SelectedIndex = -1;
					}
					RaisePropertyChanged<ImportRemitoWizzard>(this, x => x.DepositosDestinoLookup);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
