/*
 * Splits a delivery note in two. Each article in the grid has an editable quantity to keep, which
 * starts at its full quantity to send. That quantity can be edited up to the full amount, or set
 * to zero with a row button. On accept, the original note is copied into a new pending note, which
 * gets a preprinted number when its document type is manual. Each line's quantity is then split:
 * the original keeps the edited amount and the copy takes the rest. This class saves only the
 * copy, and cancel closes with a false result.
 */
using MileLio.Common.BL.Utils;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using MileLio.Common.BL.Model;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Entities;



namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// Lógica de interacción para DividirRemito.xaml
    /// </summary>
    public partial class DividirRemito : CasoUso
    {        
        private Remito RemitoOriginal;
        private Remito RemitoCopia;

        #region Properties

        public ObservableCollection<ArticuloRemito> ListArticulos { get; set; }
        #endregion

        public DividirRemito(Remito remito, ObservableCollection<ArticuloRemito> pListArticulos,IIPointApp app) 
            : base(app)
        {
            // Every row starts by keeping its whole quantity, so accepting without edits leaves
            // each copy line at zero and removes it from the copy.
            foreach (ArticuloRemito item in pListArticulos)          
            {
                item.CantidadDividir = item.CantidadEnviar;
            }
            this.RemitoOriginal = remito;
            this.Titulo = Labels.DividirRemito_Tittle ;
            this.ListArticulos = pListArticulos;

            InitializeComponent();
        }

        private void TalleColumn_Validate(object sender, GridCellValidationEventArgs e)
        {
            try
            {
                ArticuloRemito RowArticulo = null;
                double valor;

                RowArticulo = e.Row as ArticuloRemito;
                // A non-numeric value throws here and goes to the exception handler instead of
                // marking the cell.
                valor = System.Convert.ToDouble(e.Value);

                // Only the upper bound is checked here: with 10 to send, entering 12 marks the
                // cell with a critical error, while 10 or less passes.
                if (valor > RowArticulo.CantidadEnviar)
                    e.SetError(String.Format(Labels.ServirPedidosPorProducto_Validate_CantidadMayorAOriginal, RowArticulo.CantidadEnviar), DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }

        }
        private void RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursorHelper(this))
            {

                int rowHandle = ((sender as Button).Tag as RowTypeDescriptor).RowHandle.Value;
                ArticuloRemito row = (ArticuloRemito)this.GrdData.GetRow(rowHandle);
                if (row == null)
                    return;

                {
                    // Keeping zero moves this row's whole quantity to the new note, and
                    // UpdateCantidades then deletes the line from the original.
                    row.CantidadDividir = 0;

                    // Closing the editor commits any cell edit in progress before the grid is
                    // refreshed, so the zero is what the row shows.
                    GrdData.View.CloseEditor();
                    this.GrdData.RefreshData();
                }

            }
        }

        private void BtnAceptar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = new WaitCursorHelper(this))
                {
                    // The copy starts as a full clone of the original. Its document ID is cleared
                    // so it is saved as a new note, it gets a placeholder series and number, and
                    // its description gets the original's ID as a reference.
                    RemitoCopia = new Remito();
                    RemitoOriginal.CopyTo(this.RemitoCopia);
                    RemitoCopia.IDDocumento = 0;
                    RemitoCopia.SerieInterna = "TEMP";
                    RemitoCopia.NumeroInterno = 0;
                    RemitoCopia.Descripcion = RemitoCopia.Descripcion + StringUtils.FormatString(" DIVISION REMITO [ref: {0}]", RemitoOriginal.ID);

                    //Numero interno preimpreso
                    if (RemitoOriginal.TipoDocumento != null && RemitoOriginal.TipoDocumento.Manual)
                    {
                        // For manual document types the placeholder series is cleared. When the
                        // session has a POS, the next preprinted series and number for that type
                        // and POS replace it; with no POS or no result, the series stays empty
                        // with number 0.
                        if (RemitoCopia != null && RemitoCopia.IsNewEntity())
                        {
                            RemitoCopia.SerieInterna = null;
                            RemitoCopia.NumeroInterno = 0;

                            if (App.SessionManager.POSid.HasValue)
                            {
                                SerieNumero serieNumero = Facade.GetSiguienteNumeroPreimpreso(RemitoOriginal.TipoDocumento.GetEntityID(), new EntityID<POS>(App.SessionManager.POSid.Value), null);
                                if (serieNumero != null)
                                {
                                    RemitoCopia.SerieInterna = serieNumero.Serie;
                                    RemitoCopia.NumeroInterno = serieNumero.Numero;
                                }
                            }

                        }
                    }
                    // Must run after CopyTo, because it looks up each line of the copy by SKU.
                    UpdateCantidades();

                    // The new note is saved as pending whatever state the original has.
                    RemitoCopia.EstadoRemito = EstadoRemito.PENDIENTE;              
                    Facade.SaveRemito(RemitoCopia);



                    this.CasoResult = true;
                    this.Close(wait);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);

            }
        }
        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    this.CasoResult = false;
                    this.Close(wait);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);

            }
        }
        /// <summary>
        /// Splits each grid row between both notes, matching lines on each side by IDSKUEmpresa and
        /// taking the first match. With 10 to send and 4 kept, the original line goes to 4 and the
        /// copy line to 6. A side left at 0 loses the line: it is deleted from the original and
        /// only removed from the copy. A row with no matching line on either side throws before the
        /// copy is saved.
        /// </summary>
        private void UpdateCantidades()
        {
            foreach (ArticuloRemito lineaPantalla in ListArticulos)
            {
                double cantidadOriginal = lineaPantalla.CantidadEnviar;
                double cantidadNueva = lineaPantalla.CantidadDividir;

                RemitoLinea lineaOriginal = RemitoOriginal.Lineas.Where(x => x.IDSKUEmpresa == lineaPantalla.Linea.IDSKUEmpresa).FirstOrDefault();
                if (lineaOriginal == null)
                    throw new ErrorDeProgramacionException( StringUtils.FormatString("No se encontró la el IDSkuEmpresa {0} en el RemitoOriginal", lineaPantalla.Linea.IDSKUEmpresa));

                RemitoLinea lineaCopia = RemitoCopia.Lineas.Where(x => x.IDSKUEmpresa == lineaPantalla.Linea.IDSKUEmpresa).FirstOrDefault();

                if (lineaCopia == null)
                    throw new ErrorDeProgramacionException(StringUtils.FormatString("No se encontró la el IDSkuEmpresa {0} en el RemitoCopia", lineaPantalla.Linea.IDSKUEmpresa));

                lineaOriginal.CantidadEnviar = cantidadNueva;
                lineaCopia.CantidadEnviar = cantidadOriginal - cantidadNueva;
                // The copy line takes the original line's IDPedidoSKUAbastece.
                lineaCopia.IDPedidoSKUAbastece = lineaOriginal.IDPedidoSKUAbastece;

                if (lineaOriginal.CantidadEnviar == 0)
                    RemitoOriginal.Lineas.RemoveWithDelete(lineaOriginal);

                if (lineaCopia.CantidadEnviar == 0)
                    RemitoCopia.Lineas.Remove(lineaCopia);

            }
        }
    }
}
