/*
 * Event handlers for the remito edit form that fill its article list from data files, from another
 * remito or from a client's pending units, print package and article labels, and set up the client
 * selector. The three fill paths follow the same order: AddArticulo for each SKU, then
 * UpdateStocksActual on just the affected lines of ListArticulos, then one OnAddArticulo. Actual,
 * ListArticulos, ClienteSel and ClienteSelInitialized are state shared with the rest of the form.
 * ClienteSel_Loaded sets ClienteSelInitialized, and ClienteSel_ClienteChanged only updates the
 * address after it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using MileLio.Commons.Exceptions;
using MileLio.Commons.UI;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Busquedas;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Misc;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Data;
using System.Data.Common;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Common.BL.Utils;
using System.Windows.Documents;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Windows.Input;
using MileLio.Common.BL;
using MileLio.Reports;
using Brushes = System.Windows.Media.Brushes;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using LinqExtensions = MileLio.Commons.Utils.LinqExtensions;
using MouseButton = System.Windows.Input.MouseButton;
using Utils = MileLio.Common.BL.Utils;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using MaskType = DevExpress.Xpf.Editors.MaskType;
using TextBox = System.Windows.Controls.TextBox;
using TextBlock = System.Windows.Controls.TextBlock;
using ToolTip = System.Windows.Controls.ToolTip;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Stock
{
	public partial class RemitoEdit : EntityEditForm<Remito>, INotifyPropertyChanged
	{
		#region Event handlers

		private void BtnCloseOtraUbicacion_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.OtraUbicacionPopup.IsOpen = false;
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		/// <summary>
		/// A double-click on a location behaves like pressing the accept button, so both paths
		/// share one handler.
		/// </summary>
		private void ListOtrasUbicaciones_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				this.BtnAcceptOtraUbicacion_Click(sender, e);
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void CmbColUbicacion_SelectedIndexChanged(object sender, RoutedEventArgs e)
		{
			try
			{
				// Fix a un error en el que el datagrid
				// en modo de edición de celdas deja de reconocer
				// los eventos KeyDown o MouseDown
				this.GrdArticulos.View.CloseEditor();
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bImportData_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				// Several .txt or .csv files can be picked at once, and all of them are parsed
				// with the same format.
				var dlg = new Microsoft.Win32.OpenFileDialog
				{
					DefaultExt = ".txt",
					Multiselect = true,
					Filter = Properties.Labels.ArchivosDeDatos + " (*.txt,*.csv)|*.txt;*.csv"
				};
				// If the dialog is cancelled, nothing happens and no wait cursor is shown.
				if (dlg.ShowDialog().GetValueOrDefault())
					using (var waitCursor = this.WaitCursor())
					{
						var data = new List<RemitoSelectionData.RemitoLineaSelectionData>();
						DataImportFormat selectedFormat = null;
						try
						{
							// A BusinessException here, such as having no formats of type Remito,
							// is rethrown by the inner catch so the outer handler reports it.
							var formats = this.Facade.GetAllDataImportFormats(DataImportType.Remito, _QueryHelper);
							if (!formats.Any())
								throw new BusinessException(string.Format(Properties.Labels.ImportFile_NoFormatsDefinedOfType, DataImportType.Remito));

							// With one format it is used directly. With several, the user picks
							// one, and cancelling the popup ends the import before any file is
							// read.
							if (formats.Count == 1)
								selectedFormat = formats.First();
							else
							{
								var popup = new MessageInputPopup(Properties.Labels.ImportData_ImportFormat_Title);
								var fieldName = Properties.Labels.ImportData_ImportFormat_Label;
								popup.AddComboField(fieldName, null, true, formats, null);
								if (popup.ShowWindowDialog(waitCursor).GetValueOrDefault())
								{
									selectedFormat = (DataImportFormat)popup.GetFieldValue(fieldName);
								}
								else
								{
									return;
								}
							}

							if (selectedFormat == null)
								return;

							// Lines from every selected file are appended to one list. For
							// example, two files with 10 and 5 lines give 15 entries.
							foreach (var file in dlg.FileNames)
								data.AddRange(this.Facade.ParseDataFile(file, selectedFormat).Cast<RemitoSelectionData.RemitoLineaSelectionData>());
						}
						catch (BusinessException)
						{
							throw;
						}
						catch (Exception)
						{
							MessageHandler.ShowErrorMessage(this.ContainerWindow, Properties.Labels.DataImport_InvalidFile);
							return;
						}


						// Only distinct codes are sent to the query, and the results are limited
						// by the session's enabled management units and qualities.
						var codigos = data
							.Select(x => x.CodigoSKU)
							.Distinct()
							.ToList();

						var filtroSKU = PrincipalBase.SKUFilterUnidadesGestionHabilitadas;
						var calListaFiltro = PrincipalBase.SKUFilterCalidadesHabilitadas;
						List<SKUEmpresaSelectionData> skusEmpresasDb = this.Facade.GetSKUsEmpresaByFilter(new MileLio.Common.BL.ParamObjects.ProductoFilterParam(codigos), calListaFiltro, filtroSKU);

						var codigosNoEncontrados = new List<string>();

						//Matcheo los SKUs
						foreach (var item in data)
						{
							// Each imported code is matched against every barcode of the returned
							// SKUs, ignoring case and surrounding spaces. SingleOrDefault throws
							// if two SKUs carry a matching barcode.
							var sku = skusEmpresasDb.SingleOrDefault(x => x.CodigosBarra.Any(y => y.Item1.EqualsIgnoreCaseTrimmed(item.CodigoSKU)));

							if (sku == null)
								codigosNoEncontrados.Add(item.CodigoSKU);
							else
							{
								item.IDSKUEmpresa = sku.ID;
							}

						}

						// A single unmatched code cancels the whole import. Nothing is added, and
						// the distinct missing codes are listed one per line.
						if (codigosNoEncontrados.Any())
						{
							codigosNoEncontrados = codigosNoEncontrados.Distinct().ToList();
							var message = string.Format(Properties.Labels.DataImport_CodigosNotFound_Cancel, codigosNoEncontrados.Count);
							string cods = "";
							codigosNoEncontrados.ToList().ForEach(x => cods += x + Environment.NewLine);
							var textViewer = new TextViewer(message, cods);
							textViewer.ShowWindowDialog(waitCursor);

						}
						else
						{
							// Full entities are reloaded by ID, leaving out inactive ones, before
							// lines are added.
							List<SKUEmpresa> skus = this.Facade.GetSKUsEmpresaByIDs(skusEmpresasDb.Select(x => x.GetSelectionEntityID()).ToList(), includeIsActivo_FALSE: false, queryHelper: _QueryHelper);
							foreach (var sku in skus)
							{
								// Quantities of every imported line matched to the same SKU are
								// combined, so lines of 3 and 2 for one SKU add one article with
								// 5.
								var cantidad = data.Where(x => x.IDSKUEmpresa == sku.ID).SumIfAny(x => x.Cantidad);
								this.AddArticulo(waitCursor, cantidad, sku, false, false);
							}
							var idsSKU = skus.Select(x => x.ID).ToList();
							// Stock is refreshed only for list lines whose SKU came from this
							// import.
							UpdateStocksActual(this.ListArticulos.Where(x => idsSKU.Contains(x.Linea.IDSKUEmpresa)).ToList(), waitCursor);
							this.OnAddArticulo();
						}
					}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bImportDataRemito_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (var waitCursor = this.WaitCursor())
				{
					var popup = RemitoSelection.GetSelectionForEnvio(this.App);
					if (popup.ShowPopup(this.ContainerWindow, waitCursor))
					{
						var selectedData = (RemitoSelectionData)popup.SelectedItem;
						if (selectedData == null) return;
						// Source lines are keyed by SKU ID. ToDictionary throws if the chosen
						// remito has two lines for the same SKU.
						var lineas = selectedData.LineasList.Select(x => new { x.IDSKUEmpresa, x.Cantidad }).ToDictionary(x => x.IDSKUEmpresa);
						var skus = this.Facade.GetSKUsEmpresaByIDs(lineas.Keys.Select(x => new EntityID<SKUEmpresa>(x)).ToList(), queryHelper: _QueryHelper);
						// When fewer SKUs come back than distinct IDs were requested, the user is
						// warned, but the SKUs that were found are still added.
						if (skus.Count != lineas.Count) MessageHandler.ShowInformationMessage(ContainerWindow, "No fue posible cargar todos los items. Verifique el remito antes de finalizarlo.", waitCursor);
						foreach (var sku in skus)
						{

							var cantidad = lineas[sku.ID].Cantidad;

							this.AddArticulo(waitCursor, cantidad, sku, false, false);
						}
						var idsSKU = skus.Select(x => x.ID).ToList();
						UpdateStocksActual(this.ListArticulos.Where(x => idsSKU.Contains(x.Linea.IDSKUEmpresa)).ToList(), waitCursor);
						this.OnAddArticulo();
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnUnidadesPendientes_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (var waitCursor = this.WaitCursor())
				{
					var listPedidos = this.Facade.GetUnidadesPendienteCliente(this.Actual.Cliente);
					foreach (var item in listPedidos)
						this.AddArticulo(waitCursor, item.CantidadPendiente, item.SKUEmpresa, false, false, item.ID);
					var idsSKUs = listPedidos.Select(x => x.IDSKUEmpresa).ToList();
					UpdateStocksActual(this.ListArticulos.Where(x => idsSKUs.Contains(x.Linea.IDSKUEmpresa)).ToList(), waitCursor);
					this.OnAddArticulo();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void PrintBultosWithReportSeleted(List<BultoData> bultos)
		{
			// The popup is told whether exactly one package is being printed.
			var report = ReportHelper.selectReportPopup(Facade, ISessionManager, TipoReporte.Bulto, false, bultos.Count == 1, true, this);
			if (report == null) return;
			var statusDialog = new PrintingStatus(report);
			statusDialog.SetData(bultos);
			statusDialog.ShowDialog();
		}

		private void bImpEtiquetasBultos_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (var waitCursor = new WaitCursorHelper(this))
				{
					var bultos = new List<BultoData>();
					// Bultos is nullable. One label is built per package, numbered from 1, so
					// Bultos = 3 gives labels 1/3, 2/3 and 3/3.
					if (Actual.Bultos != null)
						for (int i = 0; i < Actual.Bultos; i++)
							bultos.Add(new BultoData
							{
								Serie = Actual.SerieInterna,
								Numero = Actual.NumeroInterno,
								TipoDocumento = Actual.TipoDocumento.Nombre,
								IdRemito = Actual.IDDocumento,
								NumeroBulto = i + 1,
								Total = Actual.Bultos.Value,
								Origen = Actual.Sucursal.Nombre,
								Destino = Actual?.DepositoDestino?.Sucursal?.Nombre,
							});

					// A null, zero or negative package count leaves the list empty and shows the
					// error instead of printing.
					if (bultos.Count > 0)
						if (this.App.ApplicationID == ApplicationID.APPLICATION_BO)
						{
							this.PrintBultosWithReportSeleted(bultos);
						}
						else
						{
							// Outside the back-office application a printer mapping is looked up
							// for this POS. If there is none, printing falls back to the
							// report-selection popup.
							var mapeoImpresoras = this.Facade.FindMapeoImpresora(-5000L, App.SessionManager.POSid.Value);
							if (mapeoImpresoras == null)
							{
								this.PrintBultosWithReportSeleted(bultos);
								return;
							}
							// With a mapping, the mapped layout is loaded and sent straight to the
							// mapped system printer with no dialog.
							var layout = this.Facade.GetAllEmptyObject<ReporteLayout>().Where(x => x.IDReporteLayout == mapeoImpresoras.IDReporteLayout).FirstOrDefault();
							var report = new DevExpress.XtraReports.UI.XtraReport();

							ReportsUtils.LoadLayout(layout.Layout, report);
							report.DataSource = bultos;
							report.CreateDocument();
							report.Print(mapeoImpresoras.NombreImpresoraSistema);
						}
					else
						MessageHandler.ShowErrorMessage(this.ContainerWindow, "La cantidad de bultos debe ser superior a 0", waitCursor);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void bImpEtiquetas_ItemClick(object sender, ItemClickEventArgs e)
		{
			try
			{
				using (var waitCursor = new WaitCursorHelper(this))
				{
					// An empty article list makes the button do nothing.
					if (this.ListArticulos == null || this.ListArticulos.Count == 0) return;

					// Entries are grouped by CodigoInterno, not by key equality. The price stays
					// that of the first line seen for a code, and quantities are stored as short.
					Dictionary<SKUEmpresaSelectionData, short> dict = new Dictionary<SKUEmpresaSelectionData, short>();

					foreach (ArticuloRemito item in this.ListArticulos)
					{
						var skue = new SKUEmpresaSelectionData().CreateSelectionDataFromEntity(item.Linea.SKUEmpresa) as SKUEmpresaSelectionData;
						if (dict.Any(x => skue.CodigoInterno == x.Key.CodigoInterno))
						{
							var existing = dict.Where(x => skue.CodigoInterno == x.Key.CodigoInterno).FirstOrDefault();
							// A repeated code adds its quantity to the label count of the key
							// already held for that code.
							dict[existing.Key] = (short)(existing.Value + item.CantidadEnviar);
						}
						else
						{
							skue.Precio = item.Linea.PrecioUnitario;
							dict.Add(skue, (short)item.CantidadEnviar);
						}
					}

					// The label popup receives one entry per internal code with its total
					// quantity.
					var impresionEtiquetas = new ImpresionEtiquetas(this.App, dict);
					impresionEtiquetas.ShowPopup(this.ContainerWindow, waitCursor);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void ClienteSel_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// The loaded control is kept in ClienteSel for ClienteSel_ClienteChanged to read.
				ClienteSel = sender as ClienteSelctionEdit;
				ClienteSel.ClientesMostrados = new TipoCliente[] { TipoCliente.Retail, TipoCliente.Empleado, TipoCliente.Mayorista };

				if (this.Actual.Cliente == null)
				{
					// IsModified is saved and restored around Init, so initializing an empty
					// selector does not change the form's modified state.
					var wasModified = this.IsModified;

					ClienteSel.Init(this);

					IsModified = wasModified;
				}
				else
				{
					// Any client that is neither Empleado nor ClienteFinalRetail is opened as
					// Mayorista.
					var tipoCliente = this.Actual.Cliente is Empleado ? TipoCliente.Empleado :
						this.Actual.Cliente is ClienteFinalRetail ? TipoCliente.Retail :
						TipoCliente.Mayorista;
					ClienteSel.Init(this, this.Actual.Cliente.IDCliente, tipoCliente);
				}

				// Each time the form opens, the selector is initialized again with no client.
				this.Opened += (a, b) =>
				{
					ClienteSel.Init(this);
				};
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
			finally
			{
				// The flag is set in finally, so address updates are enabled even if
				// initialization failed.
				this.ClienteSelInitialized = true;
			}

		}

		/// <summary>
		/// Actual.Cliente is replaced by an entity reloaded by ID through the getter that matches
		/// its concrete type. A null selection leaves Actual unchanged.
		/// </summary>
		private void ClienteSel_ClienteChanged()
		{
			try
			{
				bool configGestionMay = true;

				if (ClienteSel.Cliente != null)
				{
					if (ClienteSel.Cliente is ClienteMayorista)
						if (configGestionMay)
							this.Actual.Cliente = (Cliente)this.Facade.GetClienteMayoristaByID(ClienteSel.Cliente.IDCliente, _QueryHelper);
						else
							this.Actual.Cliente = (Cliente)this.Facade.GetObjectByID<ClienteMayorista>(ClienteSel.Cliente.IDCliente, _QueryHelper);
					else if (ClienteSel.Cliente is ClienteFinalRetail)
					{
						if (configGestionMay)
							this.Actual.Cliente = (Cliente)this.Facade.GetClienteRetailByID(ClienteSel.Cliente.IDCliente, _QueryHelper);
						else
							this.Actual.Cliente = (Cliente)this.Facade.GetObjectByID<ClienteFinalRetail>(ClienteSel.Cliente.IDCliente, _QueryHelper);
					}
					else if (ClienteSel.Cliente is Empleado)
					{
						if (configGestionMay)
							this.Actual.Cliente = (Cliente)this.Facade.GetEmpleadoByID(ClienteSel.Cliente.IDCliente, _QueryHelper);
						else
							this.Actual.Cliente = (Cliente)this.Facade.GetObjectByID<Empleado>(ClienteSel.Cliente.IDCliente, _QueryHelper);
					}

					// The address is only updated once ClienteSel_Loaded has finished, so changes
					// raised during the selector's own setup do not rewrite it.
					if (this.ClienteSelInitialized)
						UpdateDireccion();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		#endregion
	}
}
