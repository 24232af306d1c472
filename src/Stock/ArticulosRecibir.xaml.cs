/*
 * Lists the SKUs still pending receipt for one branch (Sucursal). The constructor loads the
 * branches and picks the session's branch, or the first one if the session has none, before
 * InitializeComponent runs. It then wires the category helper to the grid, and that helper reads
 * rows from Articulos. The query button replaces Articulos with the pending SKUs of the selected
 * branch. Under IServe the filter is hidden and the query runs at once.
 */
using DevExpress.Xpf.Grid;
using MileLio.Commons.Interfaces;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

namespace MileLio.Commons.UI.Stock
{
    public partial class ArticulosRecibir : CasoUso
    {
        #region Propiedades
        public Sucursal Sucursal { get; set; }
        public List<SKUsARecibirSelectionData> Articulos { get; set; }

        public List<Sucursal> Sucursales { get; set; }

        #endregion

        #region Miembros de Uso Interno

        SKUEmpresaSelectionDataHelper _SKUHelper;

        #endregion
        #region Constructores

        public ArticulosRecibir(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;

            Sucursales = Facade.GetAllEmptyObject<Sucursal>(_QueryHelper, true);

            // Single throws if the session's branch ID is not in the loaded list or appears more
            // than once.
            if (App.SessionManager.Sucursal != null)
                Sucursal = Sucursales.Single(x => x.ID == App.SessionManager.Sucursal.ID);
            else
                Sucursal = Sucursales.FirstOrDefault();

            InitializeComponent();

            #region Inicializar helper para interacción con categorias de productos

            // The lambda maps a grid row index to its SKU and reads Articulos at call time, so the
            // index must fall within the list loaded by the last query.
            _SKUHelper = new SKUEmpresaSelectionDataHelper(
                this.GridData,
                this.showCategories,
                this.BarManager,
                (int idx) =>
                {
                    return this.Articulos[idx].SKUEmpresa;
                });

            #endregion

            if (app.ApplicationID == ApplicationID.IServe)
            {
                FilterExpander.Visibility = Visibility.Collapsed;
                // The handler ignores its sender and event args, so null is passed to run the
                // first query.
                this.BtnConsultar_Click(null, null);
            }

        }

        #endregion

        #region Base Clase Overrides
        public override FrameworkElement ContentTitleElement
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Event Handlers

        private void GridData_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ApplicationID == ApplicationID.IServe)
            {
                // Pairs with the collapsed filter: IServe shows no branch selection or branch
                // column.
                ColSucursal.Visible = false;
            }
        }

        private void BtnConsultar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    GridControlHelper.HandleSearch(this.GridData, waitCursor, (waitCursor) =>
                    {
                        Articulos = Facade.GetSKUsPendientesRecibir(null, IDsHelper.IdOrNull(Sucursal), null, true, _QueryHelper);
                        // Articulos is a plain auto-property, so replacing the list needs this
                        // explicit notification for the grid to see it.
                        this.RaisePropertyChanged(x => x.Articulos);
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, this);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var waitCursor = WaitCursor())
                {
                    this.Close(waitCursor);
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
