/*
 * Shows the lines of several PedidoSelectionData items as one grid, grouped by the ColPedido
 * column. The accept button and confirm checkbox stay at their XAML visibility unless
 * canAcceptAndConfirm makes them visible. Accept sets CasoResult to true before closing, while
 * close leaves it unchanged.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
	public partial class PreviewPedidosPopup : CasoUso
	{
		int CantidadPedidos { get; set; }
		public bool ConfirmPedidos { get; set; }

		public PreviewPedidosPopup(IIPointApp app, List<PedidoSelectionData> pedidos, bool canAcceptAndConfirm): base(app)
		{
			IsModificationControlEnabled = false;
			ConfirmPedidos = true;

			InitializeComponent();

			if (canAcceptAndConfirm)
			{
				BtnAccept.Visibility = Visibility.Visible;
				ChkConfirm.Visibility = Visibility.Visible;
			}

			// When pedidos is null, the grid gets no items source and CantidadPedidos stays at 0.
			if (pedidos != null)
			{
				List<PedidoSelectionData.PedidoLineaSelectionData> lineas = new List<PedidoSelectionData.PedidoLineaSelectionData>();
				// Lines are appended in pedido order and then line order. For example, two pedidos
				// with 3 and 2 lines give 5 rows and CantidadPedidos = 2.
				pedidos.ForEach(x => x.Lineas.ToList().ForEach(linea => lineas.Add(linea)));
				GridData.ItemsSource = lineas;
				CantidadPedidos = pedidos.Count;
			}

			// Any existing grouping is cleared first, so rows end up grouped only by ColPedido.
			GridData.ClearGrouping();
			this.GridData.GroupBy(ColPedido, false);

			SetManinGridForCasosUsoGridView(GridData);
		}

		public override FrameworkElement ContentTitleElement
		{
			get { return ContentTitle; }
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{

			try
			{
				using(WaitCursorHelper wait = WaitCursor())
				{
					Close(wait);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}

		private void BtnAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				using (WaitCursorHelper wait = WaitCursor())
				{
					CasoResult = true;
					// Setting CasoResult to true is the only difference from BtnClose_Click. The
					// wait helper is passed to Close.
					Close(wait);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.HandleException(ex, this);
			}
		}
	}
}
