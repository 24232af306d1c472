/*
 * Progress window that prints or previews a report once per item on a BackgroundWorker. The
 * constructor takes the report, printer, preview flag and labels per row, and wires the worker's
 * events. One SetData overload must then fill the item-to-copies map before the load handler
 * starts the worker. For each item, the worker binds a one-element list as the report's data
 * source and builds the document. It then shows a preview on the UI thread or prints with that
 * item's copy count, reporting progress to the bar and labels. Cancel asks for a stop that is
 * checked before each item, and the completion handler sets DialogResult and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MileLio.Reports.ListadosOperativos.Adapters;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using MileLio.Commons.Utils;
using MileLio.Entities.Extensions;
using Environment = System.Environment;


namespace MileLio.Commons.UI.Controls
{
	public partial class PrintingStatus : Window
	{
		private static BackgroundWorker _backgroundWorker;
		/// <summary>
		/// Maps each item to its copy count, or to its row count when several labels share a row.
		/// </summary>
		private Dictionary<object, short> _printItems;
		private XtraReport _selectedReport;
		private Boolean _showPrintMarginsWarning = false;
		/// <summary>
		/// Holds the current item's copy count so PrintingSystem_StartPrint can read it during
		/// Print.
		/// </summary>
		short cantImprimir { get; set; }
		private string _nombreImpresora;
		public Int32 CantImpresos { get; set; }
		public Int16 TotalImpresiones { get; set; }
		public Boolean OnlyPrintPreview { get; set; }
		private Int16 _etiquetasPorFila;

		#region Constructor

		public PrintingStatus
			(Commons.UI.Util.ReportHelper.SelectReportSelectionData selReportSelectionData, Boolean showPrintMarginsWarning = false)
		{
			XtraReport selectedReport = null;
			string selectedPrinter = null;
			selectedReport = selReportSelectionData.Reporte;
			selectedPrinter = selReportSelectionData.NombreImpresora;
			OnlyPrintPreview = selReportSelectionData.Preview;
			_selectedReport = selectedReport;
			_nombreImpresora = selReportSelectionData.NombreImpresora;
			_showPrintMarginsWarning = showPrintMarginsWarning;
			_etiquetasPorFila = selReportSelectionData.EtiquetasPorFila;
			// The null check runs after the fields are assigned but before InitializeComponent, so
			// a missing report fails before any UI is built.
			if (selectedReport == null)
				throw new ArgumentNullException("SelectedReport");

			InitializeComponent();
			_backgroundWorker = new BackgroundWorker();
			_backgroundWorker.DoWork += bw_DoPrintEtiquetasWork;
			// Both flags are required: without them ReportProgress and CancelAsync throw
			// InvalidOperationException.
			_backgroundWorker.WorkerReportsProgress = true;
			_backgroundWorker.WorkerSupportsCancellation = true;
			_backgroundWorker.ProgressChanged += bw_ProgressChanged;
			_backgroundWorker.RunWorkerCompleted += bw_RunWorkerCompleted;
		}
		#endregion

		#region Public Methods
		public void SetData(Dictionary<Entities.SKUEmpresaSelectionData, short> printItems)
		{
			// Rounds up to whole rows: 7 labels at 3 per row give 7/3=2 plus 1 for the remainder,
			// so 3 prints; 6 labels give 2. Add throws on a duplicate key.
			if (_etiquetasPorFila > 1)
			{
				_printItems = new Dictionary<object, short>();
				foreach (var tuple in printItems)
				{
					_printItems.Add(tuple.Key,
						(short)(((tuple.Value / _etiquetasPorFila) +
						(((tuple.Value) % _etiquetasPorFila > 0) ? 1 : 0))));
				}
			}
			else
			{
				_printItems = new Dictionary<object, short>();
				foreach (var tuple in printItems)
				{
					_printItems.Add(tuple.Key, tuple.Value);
				}
			}
		}

		/// <summary>
		/// This overload and those below print each item once.
		/// </summary>
		public void SetData(List<Entities.EntitySelectionData> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (Entities.EntitySelectionData art in printItems)
				this._printItems.Add(art, 1);
		}

		public void SetData(List<Entities.Pedido> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (Entities.Pedido pedido in printItems)
				this._printItems.Add(pedido, 1);
		}

		public void SetData(List<Entities.BultoData> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (Entities.BultoData bulto in printItems)
				this._printItems.Add(bulto, 1);
		}

		public void SetData(List<Entities.EnvioVentaSelectionData> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (Entities.EnvioVentaSelectionData bulto in printItems)
				this._printItems.Add(bulto, 1);
		}

    public void SetData(List<EtiquetaEnvio> printItems)
    {
			this._printItems = new Dictionary<object, short>();
			foreach (EtiquetaEnvio data in printItems)
				this._printItems.Add(data, 1);
		}

		public void SetData(List<Entities.Vale> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (Entities.Vale pedido in printItems)
				this._printItems.Add(pedido, 1);
		}

		public void SetData(List<DeudaCliente> printItems)
		{
			this._printItems = new Dictionary<object, short>();
			foreach (DeudaCliente pedido in printItems)
				this._printItems.Add(pedido, 1);
		}

    #endregion

    #region Background Code

    private void bw_DoPrintEtiquetasWork(object sender, DoWorkEventArgs e)
		{

			// The total drives the percentage and the "n of total" label; with no items the method
			// returns before dividing by it.
			TotalImpresiones = (Int16)_printItems.Count();

			int currentItem = 0;
			if (_printItems == null || _printItems.Count == 0)
				return;

			foreach (KeyValuePair<object, short> keyValuePair in _printItems)
			{
				currentItem++;
				// Cancellation is seen only between items, so a print or preview already running
				// finishes first.
				if (_backgroundWorker.CancellationPending)
				{
					e.Cancel = true;
					return;
				}

				// Only SKU and cheque items get a caption; other types report null. The percentage
				// is item*100/total, so item 3 of 8 reports 37.
				string nombreArticuloEtiqueta = null;
				if (keyValuePair.Key is Entities.SKUEmpresaSelectionData)
				{
					Entities.SKUEmpresaSelectionData sku = (MileLio.Entities.SKUEmpresaSelectionData)keyValuePair.Key;
					nombreArticuloEtiqueta = string.Format(Properties.Labels.PrintingStatus_NombreArticulo, sku.CodigoInterno, sku.Producto, sku.Nombre);
				}
				else if (keyValuePair.Key is Entities.ChequeEmitidoSelectionData)
				{
					Entities.ChequeEmitidoSelectionData cheqEmitido = (MileLio.Entities.ChequeEmitidoSelectionData)keyValuePair.Key;
					nombreArticuloEtiqueta = "Cheque {0}. {1}".FormatString(cheqEmitido.SerieNumero, cheqEmitido.PagueseA);
				}

				// Notify main thread
				_backgroundWorker.ReportProgress((currentItem * 100) / TotalImpresiones, new PrintingStatusReport { Articulo = nombreArticuloEtiqueta, NumImpresionActual = currentItem, Copias = keyValuePair.Value });


				// The branch is chosen by runtime type; a key of an unlisted type leaves the
				// previous item's data source in place.
				if (keyValuePair.Key is Entities.SKUEmpresaSelectionData)
					_selectedReport.DataSource = new List<Entities.SKUEmpresaSelectionData> { (Entities.SKUEmpresaSelectionData)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.ChequeEmitidoSelectionData)
					_selectedReport.DataSource = new List<Entities.ChequeEmitidoSelectionData> { (Entities.ChequeEmitidoSelectionData)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.Vale)
					_selectedReport.DataSource = new List<Entities.Vale> { (Entities.Vale)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.RemitoSelectionData)
					_selectedReport.DataSource = new List<Entities.RemitoSelectionData> { (Entities.RemitoSelectionData)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.BultoData)
					_selectedReport.DataSource = new List<Entities.BultoData> { (Entities.BultoData)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.EnvioVentaSelectionData)
					_selectedReport.DataSource = new List<Entities.EnvioVentaSelectionData>
						{ (Entities.EnvioVentaSelectionData)keyValuePair.Key };
				else if (keyValuePair.Key is EtiquetaEnvio)
					_selectedReport.DataSource = new List<EtiquetaEnvio> { (EtiquetaEnvio)keyValuePair.Key };
        else if (keyValuePair.Key is Entities.Pedido)
					_selectedReport.DataSource = new List<Entities.Pedido> { (Entities.Pedido)keyValuePair.Key };
				else if (keyValuePair.Key is Entities.OrdenSelectionData)
					_selectedReport.DataSource = new List<Entities.OrdenSelectionData> { (Entities.OrdenSelectionData)keyValuePair.Key };
				else if (keyValuePair.Key is DeudaCliente)
					_selectedReport.DataSource = new List<DeudaCliente>{ (DeudaCliente)keyValuePair.Key };

				// Regenerates the document from the new data source before it is previewed or
				// printed.
				_selectedReport.CreateDocument();
				if (OnlyPrintPreview)
				{
					// The preview must open on the UI thread. Invoke waits until the preview is
					// closed before the loop goes on to the next item.
					Dispatcher.Invoke(new Action(() =>
					{
						_selectedReport.ShowPreviewDialog();
					}));
				}
				else
				{
					cantImprimir = keyValuePair.Value;
					// The handler is attached only around Print and detached afterwards, so each
					// print job receives the current item's copy count.
					_selectedReport.PrintingSystem.StartPrint += PrintingSystem_StartPrint;
					_selectedReport.ShowPrintMarginsWarning = _showPrintMarginsWarning;
					_selectedReport.PrintingSystem.ShowMarginsWarning = _showPrintMarginsWarning;
					_selectedReport.Print(_nombreImpresora);
					_selectedReport.PrintingSystem.StartPrint -= PrintingSystem_StartPrint;
				}

				// Pauses three seconds after items 1, 10, 20 and every further tenth item.
				if (currentItem == 1 || (currentItem % 10) == 0)
					System.Threading.Thread.Sleep(3000);
			}
		}

		private void PrintingSystem_StartPrint(object sender, PrintDocumentEventArgs e)
		{
			e.PrintDocument.PrinterSettings.Copies = cantImprimir;
		}

		#endregion

		#region Events

		private void PrintingStatus_Load(object sender, RoutedEventArgs e)
		{
			_backgroundWorker.RunWorkerAsync();
		}

		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Closing without setting DialogResult makes ShowDialog return false.
			if (e.Cancelled)
			{
				Close();
			}
			else if (e.Error != null)
			{
				MessageHandler.ShowErrorMessage(null, "Error: " + e.Error.ToString());
				DialogResult = false;
				Close();
			}
			else
			{
				try
				{
					// Setting DialogResult throws InvalidOperationException when the window was
					// not shown modally.
					DialogResult = true;
					Close();
				}
				catch
				{
					// ignorar errores aca (si la wnd principal se cerro despues de imprimir)
				}
			}
		}

		private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			PrintingStatusReport report = e.UserState as PrintingStatusReport;
			// ProgressChanged runs on the thread that called RunWorkerAsync, here the UI thread,
			// so the controls can be updated directly.
			pbEstado.Value = e.ProgressPercentage;

			if (report != null)
			{
				lblArticulo.Content = report.Articulo;
				lblAvance.Content = string.Format(Properties.Labels.PrintStatus_CantidadImpresos, report.NumImpresionActual, TotalImpresiones);
				lblCopias.Content = report.Copias;
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_backgroundWorker.IsBusy)
					_backgroundWorker.CancelAsync();

				// Disabled so the stop is requested once; the window stays open until the worker
				// ends and the completion handler closes it.
				bCancelar.IsEnabled = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		#endregion

	}

	/// <summary>
	/// Payload sent from the worker through ReportProgress's UserState and read in
	/// bw_ProgressChanged.
	/// </summary>
	public class PrintingStatusReport
	{
		public string Articulo { get; set; }
		public int NumImpresionActual { get; set; }
		public int Copias { get; set; }
	}

}
