/*
 * Carries the options of a delegated SKU search to its handler: which extra data to include, the
 * Sucursal and ListaPrecio to use, the filter, and a wait cursor to manage.
 */
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;

namespace MileLio.Commons.UI.Controls
{
  public class SKUSearchDelegatedEventArgs : EventArgs
  {
    public WaitCursorHelper WaitCursor { get; set; }
    public bool IsFilterEmpty { get; set; }
    public bool IncluirCategorias { get; set; }
    public bool IncluirPrecios { get; set; }
    public bool IncluirStock { get; set; }
    public bool IncluirStockEmpresa { get; set; }
    public Sucursal SucursalStock { get; set; }
    public ListaPrecio ListaPrecios { get; set; }
    public ProductoFilterParam Filter { get; set; }
    public bool? ALiquidar { get; set; }
  }
}
