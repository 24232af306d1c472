/*
 * Lets the user pick a document type and then a document, and turns that document's lines into SKU
 * id and quantity pairs. GetLineas shows a combo filled with the converter's labels, and
 * OpenDocumentForImport switches on the chosen label text to open the matching selection window.
 * RetornarLineas then reads the lines of the selected item according to its runtime type. Because
 * of this, the label strings must match the switch cases exactly.
 */
using MileLio.Commons.Properties;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Compras;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MileLio.Commons.UI.Util
{
    public class TiposDocumentosImportConverter : EnumLabelConverter
    {
        /// <summary>
        /// Values and labels are parallel arrays in enum order, so entry i of one matches entry i
        /// of the other.
        /// </summary>
        public static readonly ImportSKUsFromDocumento.TiposDocumentosImport[] Values = new ImportSKUsFromDocumento.TiposDocumentosImport[] { ImportSKUsFromDocumento.TiposDocumentosImport.REMITO, ImportSKUsFromDocumento.TiposDocumentosImport.ORDEN, ImportSKUsFromDocumento.TiposDocumentosImport.PEDIDO, ImportSKUsFromDocumento.TiposDocumentosImport.FACTURA, ImportSKUsFromDocumento.TiposDocumentosImport.COMPRA };
        private static readonly string[] labels = new string[] { "REMITO", "ORDEN", "PEDIDO", "FACTURA", "COMPRA" };
        public override string[] Labels { get { return labels; } }
    }

    public class ImportSKUsFromDocumento : CasoUso
    {
        public enum TiposDocumentosImport
        { 
            REMITO,
            ORDEN, 
            PEDIDO,
            FACTURA,
            COMPRA
        }

        /// <summary>
        /// Returns null when the popup is cancelled or the later selection gives nothing; otherwise
        /// returns a list, which may be empty.
        /// </summary>
        public static List<Linea> GetLineas(IIPointApp App, System.Windows.Window ContainerWindow, WaitCursorHelper wait)
        {
            var popup = new MessageInputPopup(Labels.ImportSKU_SelectArt);
            popup.AddComboField(EntitiesFields.Property_Documento, null, true, new TiposDocumentosImportConverter().Labels);

            if (popup.ShowWindowDialog(wait).GetValueOrDefault())
            {
                // The combo value is read back as a string and matched as text in the switch; for
                // example, "FACTURA" opens the invoice window.
                string WndSelected = (string)popup.GetFieldValue(EntitiesFields.Property_Documento);
                return OpenDocumentForImport(App, ContainerWindow, wait, WndSelected);
            }
            return null;
        }

        /// <summary>
        /// Each case opens a selection window for its entity and converts the selected item if
        /// ShowPopup returns true. A null selection returns null at once. A cancelled window falls
        /// through to break and the final null, as does an unknown label.
        /// </summary>
        private static List<Linea> OpenDocumentForImport(IIPointApp App, System.Windows.Window ContainerWindow, WaitCursorHelper wait, string WndSelected)
        {
            switch (WndSelected)
            {
                case "REMITO":
                    var wndRemito = App.GetEntitySelectionWindow<Remito>(wait);
                    if (wndRemito.ShowPopup(ContainerWindow, wait))
                    {
                            var remito = (RemitoSelectionData)wndRemito.SelectedItem;
                            if (remito == null)
                                return null;
                            return RetornarLineas(remito);
                    }
                    break;
                case "ORDEN":
                    var wndOrden = App.GetEntitySelectionWindow<Orden>(wait);
                    if (wndOrden.ShowPopup(ContainerWindow, wait))
                    {
                        var orden = (OrdenSelectionData)wndOrden.SelectedItem;
                        if (orden == null)
                            return null;
                        return RetornarLineas(orden);
                    }
                    break;
                case "PEDIDO":
                    var wndPedido = App.GetEntitySelectionWindow<Pedido>(wait);
                    if (wndPedido.ShowPopup(ContainerWindow, wait))
                    {
                        var pedido = (PedidoSelectionData)wndPedido.SelectedItem;
                        if (pedido == null)
                            return null;
                        return RetornarLineas(pedido);
                    }
                    break;
                case "FACTURA":
                    var wndFactura = App.GetEntitySelectionWindow<Factura>(wait);
                    // Only the invoice window has DoViewOnSelect turned off before it is shown.
                    wndFactura.DoViewOnSelect = false;
                    if (wndFactura.ShowPopup(ContainerWindow, wait))
                    {
                        var factura = (FacturaSelectionData)wndFactura.SelectedItem;
                        if (factura == null)
                            return null;
                        return RetornarLineas(factura);
                    }
                    break;
                case "COMPRA":
                    // Purchases use a singleton selection window over Factura with
                    // FacturaCompraSelection instead of GetEntitySelectionWindow. Its SelectedItem
                    // is passed on without a cast.
                    var wndCompra = SingletonEntitySelectionWindow<Factura, FacturaCompraSelection>.GetSingle(App, wait, true);
                    if (wndCompra.ShowPopup(ContainerWindow, wait))
                    {
                        var compra = wndCompra.SelectedItem;
                        if (compra == null)
                            return null;
                        return RetornarLineas(compra);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Copies IDSKUEmpresa and Cantidad from each line into a new Linea, choosing the line
        /// source by the item's runtime type. An item that is none of the four checked types gives
        /// an empty list.
        /// </summary>
        private static List<Linea> RetornarLineas(EntitySelectionData entity)
        {
            var lineas = new List<Linea>();

            if (entity is RemitoSelectionData)
            {
                if ((entity as RemitoSelectionData).LineasList.Any())
                {
                    foreach (var lp in (entity as RemitoSelectionData).LineasList)
                    {
                        Linea li = new Linea(lp.IDSKUEmpresa, lp.Cantidad);
                        lineas.Add(li);
                    }
                }
            }

            if (entity is OrdenSelectionData)
            {
                if ((entity as OrdenSelectionData).Lineas.Any())
                {
                    foreach (var lineaOrden in (entity as OrdenSelectionData).Lineas)
                    {
                        Linea li = new Linea(lineaOrden.IDSKUEmpresa, lineaOrden.Cantidad);
                        lineas.Add(li);
                    }
                }
            }

            if (entity is FacturaSelectionData)
            {
                if ((entity as FacturaSelectionData).Lineas.Any())
                {
                    foreach (var lp in (entity as FacturaSelectionData).Lineas)
                    {
                        // Invoice lines carry a nullable SKU id; a line without one is skipped.
                        if (!lp.IDSKUEmpresa.HasValue)
                            continue;
                        Linea li = new Linea(lp.IDSKUEmpresa.Value, lp.Cantidad);
                        lineas.Add(li);
                    }
                }
            }

            if (entity is PedidoSelectionData)
            {
                if ((entity as PedidoSelectionData).Lineas.Any())
                {
                    foreach (var lineaPedido in (entity as PedidoSelectionData).Lineas)
                    {
                        Linea li = new Linea(lineaPedido.IDSKUEmpresa, lineaPedido.Cantidad);
                        lineas.Add(li);
                    }
                }
            }
            return lineas;
        }

        /// <summary>
        /// One imported line: the SKU id and quantity taken from the source document.
        /// </summary>
        public class Linea
        {
            public long idSKUEmpresa = 0;
            public double cantidad = 0;
            /// <summary>
            /// Left null by the import, because only the constructor's two values are filled.
            /// </summary>
            public decimal? precio;
            

            public Linea(long idSKUEmpresa, double cantidad)
            {
                this.idSKUEmpresa = idSKUEmpresa;
                this.cantidad = cantidad;
            }
        }
    }
}
