/*
 * Shows serial or lot numbers in a grid and hands the double-clicked one back through
 * SelectedSerie. One constructor fills the list for a product from the DummyData singleton, with
 * available or used series depending on TipoConsulta. The other constructor takes a ready list.
 * LoadData runs before InitializeComponent, so ListSeries is already set when the bindings first
 * read it.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.Exceptions;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using MileLio.Commons.Utils;
using System.Windows.Input;
using System.Windows.Documents;
using MileLio.Common.BL;
using MileLio.Common.BL.ParamObjects;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Grid;
using MileLio.Commons.UI.Util;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for ConsultaSerieLote.xaml
    /// </summary>
    public partial class ConsultaSerieLote : CasoUso
    {
        private long IdProducto;
        private TipoConsultaSerieLote TipoConsulta;
        public string GroupHeader { get; set; }
        public string SelectedSerie { get; set; }
        public ObservableCollection<string> ListSeries { get; set; }

        /// <summary>
        /// TipoConsulta defaults to DISPONIBLES, so a caller passing only a product ID gets the
        /// available series.
        /// </summary>
        public ConsultaSerieLote(IIPointApp app, long pIdProducto, TipoConsultaSerieLote pTipoConsulta = TipoConsultaSerieLote.DISPONIBLES) : base(app)
        {
            this.IsModificationControlEnabled = false;
            this.IdProducto = pIdProducto;
            this.TipoConsulta = pTipoConsulta;
            this.LoadData();

            this.InitializeComponent();
        }

        public ConsultaSerieLote(IIPointApp app, List<string> LstSeriesLote) : base(app) 
        {
            this.IsModificationControlEnabled= false;
            this.ListSeries= new ObservableCollection<string>(LstSeriesLote);
            this.InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        #region Private methods

        private void LoadData()
        {
            // A TipoConsulta other than the two handled here leaves ListSeries null.
            if (this.TipoConsulta == TipoConsultaSerieLote.DISPONIBLES)
            {
                this.ListSeries = new ObservableCollection<string>(DummyData.GetInstance().GetSeriesDisponibles(IdProducto, 5));
            }
            else if (this.TipoConsulta == TipoConsultaSerieLote.UTILIZADOS)
            {
                this.ListSeries = new ObservableCollection<string>(DummyData.GetInstance().GetSeriesVendidas(IdProducto, 5));
            }
        }

        #endregion

        #region Eventos

        private void GrdSeries_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            string selected = GridControlHelper.GetFocusedItem<string>(GrdSeries);

            // A double-click with no focused row keeps the popup open. Otherwise the choice is
            // stored before closing, so the caller can read SelectedSerie after the popup returns.
            if (selected == null)
                return;

            SelectedSerie = selected;
            base.Close(null);
        }

        #endregion

    }
}
