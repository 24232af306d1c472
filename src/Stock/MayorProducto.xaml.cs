/*
 * Shows a SKU's stock ledger for a warehouse, or for all warehouses, from a base date on. The
 * constructor only builds the view. SetSKUEmpresa must be called afterwards to load the SKU label,
 * warehouse name, opening stock and moves, and to notify the bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MileLio.Common.BL.Model;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.Stock
{
    /// <summary>
    /// The ledger of a SKU: its stock moves in a warehouse (in all of them without one) from a
    /// date on, each with the stock before and after it.
    /// </summary>
    public partial class MayorProducto : CasoUso
    {
        public string Articulo { get; private set; }

        public string Deposito { get; private set; }

        public DateTime FechaBase { get; private set; }

        /// <summary>
        /// The stock at the base date; the first move starts from this value.
        /// </summary>
        public double StockAnterior { get; private set; }

        public List<LineaMayorProducto> Movimientos { get; private set; }

        public MayorProducto(IIPointApp app)
            : base(app)
        {
            IsModificationControlEnabled = false;
            Titulo = Labels.MayorProducto_Title;
            InitializeComponent();
        }

        public override FrameworkElement ContentTitleElement
        {
            get { return ContentTitle; }
        }

        public void SetSKUEmpresa(EntityID<SKUEmpresa> skuEmpresa, EntityID<Deposito> deposito, DateTime fechaBase)
        {
            SKUEmpresa sku = Facade.GetSKUEmpresaByID(skuEmpresa, true, queryHelper: _QueryHelper);
            // The label joins the barcode and the name with a space. When the SKU is not found,
            // the label is null.
            Articulo = sku == null ? null : StringUtils.FormatString("{0} {1}",
                sku.CodigoInterno != null ? sku.CodigoInterno.CodigoBarras : null,
                sku.SKU != null ? sku.SKU.Nombre : null);
            Deposito = deposito == null ? "Todos" : Facade.GetEmptyObjectByID<Deposito>(deposito.ID, _QueryHelper).Nombre;
            FechaBase = fechaBase;
            MayorProductoDatos mayor = Facade.GetMayorProducto(skuEmpresa, deposito, fechaBase, _QueryHelper);
            StockAnterior = mayor.StockAnterior;
            Movimientos = mayor.Movimientos;
            // All properties are set before the single notification, so the view refreshes them
            // together.
            RaisePropertyChanged(this, x => x.Articulo, x => x.Deposito, x => x.FechaBase, x => x.StockAnterior, x => x.Movimientos);
        }
    }
}
