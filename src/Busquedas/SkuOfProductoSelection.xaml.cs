/*
 * Loads the SKUs of one company's product, with their stock in a branch when asked, and shows them
 * in a grid whose quantity and stock columns follow the constructor's options. Aceptar, or a
 * double click in single mode, gathers the chosen rows. It stores them in LstSelectedSKUEmpresa,
 * sets CasoResult to true and closes the screen. An empty choice only shows a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Util;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Busquedas
{
    /// <summary>
    /// Picks SKUs of a company's product: one (the focused row), or, with the selection by grid,
    /// each row given a quantity. agregarPorGrilla says whether the grid selection is never
    /// offered, offered or the default. With a branch and mostrarStock the stock of each SKU in
    /// the branch is shown.
    /// </summary>
    public partial class SkuOfProductoSelection : CasoUso
    {
        /// <summary>
        /// One grid row: the SKU, its branch stock (null when stock is not shown) and the quantity
        /// typed in grid mode.
        /// </summary>
        public class SKUClass
        {
            public SKUEmpresaSelectionData SKU { get; set; }

            public double? Stock { get; set; }

            public double CantidadSeleccionada { get; set; }
        }

        public string NombreProducto { get; private set; }

        public List<SKUClass> SKUs { get; private set; }

        public bool SeleccionMultiple { get; set; }

        public List<SKUClass> LstSelectedSKUEmpresa { get; private set; }

        public SkuOfProductoSelection(IIPointApp app, ProductoEmpresa producto, AgregarProductosPorGrilla agregarPorGrilla, EntityID<Sucursal> sucursal = null,
            bool showInactivos = false, bool mostrarStock = false)
            : base(app)
        {
            IsModificationControlEnabled = false;
            LstSelectedSKUEmpresa = new List<SKUClass>();
            NombreProducto = producto.Producto != null ? producto.Producto.Nombre : null;
            // Grid mode starts on only for POR_DEFECTO; the check box lets the user switch it
            // unless the value is NUNCA, which hides the box.
            SeleccionMultiple = agregarPorGrilla == AgregarProductosPorGrilla.POR_DEFECTO;

            // The query is by product, so the rows are narrowed to those of this company's product
            // by its ID.
            var skus = Facade.GetSKUsEmpresaByFilter(new ProductoFilterParam { IDProducto = producto.IDProducto, IncluirInactivos = showInactivos }, QHelper: _QueryHelper)
                .Where(x => x.IDProductoEmpresa == producto.ID)
                .ToList();
            Dictionary<long, double> stock = null;
            // Stock is queried only when mostrarStock is set, a branch is given and there is at
            // least one SKU. The rows are summed per SKU, so two rows of 3 and 2 units for one SKU
            // give 5.
            if (mostrarStock && sucursal != null && skus.Any())
                stock = Facade.GetConsultaStockSKUsEmpresa(skus, new List<long> { sucursal.ID }, queryHelper: _QueryHelper)
                    .GroupBy(x => x.IDSkuEmpresa)
                    .ToDictionary(x => x.Key, x => x.Sum(s => s.CantDeposito));
            SKUs = skus.Select(x => new SKUClass { SKU = x, Stock = stock == null ? (double?)null : stock.GetValue(x.ID) }).ToList();

            InitializeComponent();
            ChkSeleccionMultiple.Visibility = agregarPorGrilla == AgregarProductosPorGrilla.NUNCA ? Visibility.Collapsed : Visibility.Visible;
            // The stock column is shown exactly when the stock dictionary was built.
            ColStock.Visible = stock != null;
            ColCantidad.Visible = SeleccionMultiple;
        }

        private void ChkSeleccionMultiple_Changed(object sender, RoutedEventArgs e)
        {
            ColCantidad.Visible = SeleccionMultiple;
        }

        private void GrdSKUs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click accepts only in single mode, where it takes the focused row; in grid
            // mode it does nothing.
            if (!SeleccionMultiple)
                BtnAceptar_Click(sender, e);
        }

        private void BtnAceptar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (WaitCursorHelper wait = WaitCursor())
                {
                    List<SKUClass> seleccion;
                    if (SeleccionMultiple)
                    {
                        // Rows with a zero or negative quantity are left out.
                        seleccion = SKUs.Where(x => x.CantidadSeleccionada > 0).ToList();
                    }
                    else
                    {
                        SKUClass fila = GridControlHelper.GetFocusedItem<SKUClass>(GrdSKUs);
                        seleccion = fila == null ? new List<SKUClass>() : new List<SKUClass> { fila };
                    }
                    // When nothing is chosen, a message is shown and the screen stays open, with
                    // the earlier selection left as it was.
                    if (!seleccion.Any())
                    {
                        MessageHandler.ShowInformationMessage(ContainerWindow, "Debe seleccionar al menos un artículo.", wait);
                        return;
                    }
                    LstSelectedSKUEmpresa = seleccion;
                    CasoResult = true;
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
