/*
 * Carries the options and results of an SKU search: flags for extra data, the Sucursal and
 * ListaPrecio to use, a wait cursor, and the FilteredObjects list of selection data.
 */
using MileLio.Common.BL.ParamObjects;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;

namespace MileLio.Commons.UI.Controls
{
  public class SearchSKUsEventArgs : EventArgs
  {
    public bool IsFilterEmpty { get; set; }
    public bool IncluirCategorias { get; set; }
    public bool IncluirPrecios { get; set; }
    public bool IncluirStock { get; set; }
    public bool IncluirStockEmpresa { get; set; }
    public Sucursal SucursalStock { get; set; }
    public ListaPrecio ListaPrecios { get; set; }
    public List<EntitySelectionData> FilteredObjects { get; set; }
    public WaitCursorHelper WaitCursor { get; set; }
    public bool? ALiquidar { get; set; }
  }
}
