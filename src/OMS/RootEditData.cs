/*
 * Turns web order lines into ArticleData items for editing, using an IRootDataProvider to fetch
 * the shared SKU, quantity, image and branch data once per call. LoadData keeps the branch stock
 * the provider computes, while LoadStaticData replaces it with branches and quantities summed from
 * the lines themselves. Each article gets an Index counting lines of the same SKU, which starts at
 * 0 in LoadData and at 1 in LoadStaticData.
 */
using DevExpress.Xpf.Core;
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MileLio.Commons.UI.OMS
{
    public class RootEditData
    {
        public List<ArticleData> LoadData(List<OrdenWebLineaSelectionData> ordLinea, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long IDSucursalFacturado, IRootDataProvider rootDataProvider, bool ordenRequiereAtencion = false)
        {
            List<ArticleData> articulos = new List<ArticleData>();
            // One provider call covers all lines, and a SKU that sits on several lines appears
            // that many times in the ID list.
            RootBaseData rootData = rootDataProvider.LoadRootData(ordLinea.Select(x => x.SKUEmpresa.ID).ToList(), esFacturaSuspendida, factCantidades, IDSucursalFacturado);

            foreach (OrdenWebLineaSelectionData ordenLinea in ordLinea)
            {
                ArticleData article = new ArticleData(ordenLinea, rootData, ordenRequiereAtencion, false);

                // Index counts the earlier articles of the same SKU before this one is added, so
                // lines of SKUs A, B, A get 0, 0, 1.
                article.Index = articulos.Where(x => x.IDSKUEmpresa == ordenLinea.SKUEmpresa.ID).Count();
                articulos.Add(article);
            }

            return articulos;
        }

        /// <summary>
        /// Throws ArgumentNullException on a null list. Whatever SucursalData the provider returned
        /// is overwritten with branches built from the lines, and every article is built with the
        /// static flag set and the attention flag cleared.
        /// </summary>
        public List<ArticleData> LoadStaticData(List<OrdenWebLineaSelectionData> lineas, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long IDSucursalFacturado, IRootDataProvider rootDataProvider)
        {
            if (lineas == null)
            {
                throw new ArgumentNullException();
            }

            List<ArticleData> articulos = new List<ArticleData>();
            RootBaseData rootData = rootDataProvider.LoadRootData(lineas.Select(x => x.SKUEmpresa.ID).ToList(), esFacturaSuspendida, factCantidades, IDSucursalFacturado);

            // Keyed by SKU, so the lines of one SKU add up in one entry.
            Dictionary<long, StockSelectionData> stockDictionary = new Dictionary<long, StockSelectionData>();

            foreach (OrdenWebLineaSelectionData ord in lineas)
            {
                // Each origin branch of a SKU is unchecked and holds the quantity of its lines.
                // Cantidad.Value throws if a line has no quantity.
                if (stockDictionary.TryGetValue(ord.SKUEmpresa.ID, out StockSelectionData stock))
                {
                    stock.CantidadPedida += ord.Cantidad.Value;
                    stock.CantidadPendiente += ord.Cantidad.Value;
                    // Example: SKU A with 2 units from branch X and 3 from branch Y ends as
                    // ordered 5, pending 5, with branches X at 2 and Y at 3; a second line from X
                    // raises X instead of adding a branch.
                    var suc = stock.Sucursales.FirstOrDefault(x => x.Sucursal.IDSucursal == ord.SucursalOrigen.ID);
                    if (suc != null)
                        suc.CantidadTotal += ord.Cantidad.Value;
                    else
                        stock.Sucursales.Add(new SucursalCheckedData { CantidadTotal = ord.Cantidad.Value,
                             Sucursal = new Sucursal() { IDSucursal = ord.SucursalOrigen.ID, Nombre = ord.SucursalOrigen.Nombre } });
                    continue;
                }
                stockDictionary.Add(ord.SKUEmpresa.ID,
                    new StockSelectionData
                    {
                        CantidadPedida = ord.Cantidad.Value,
                        CantidadPendiente = ord.Cantidad.Value,
                        Sucursales = new List<SucursalCheckedData> { new SucursalCheckedData { CantidadTotal = ord.Cantidad.Value,
                             Sucursal = new Sucursal() { IDSucursal = ord.SucursalOrigen.ID, Nombre = ord.SucursalOrigen.Nombre } } }

                    });
            }

            rootData.SucursalData = stockDictionary;

            foreach (OrdenWebLineaSelectionData ordenLinea in lineas)
            {
                var article = new ArticleData(ordenLinea, rootData, false, true);

                articulos.Add(article);
                // Index is counted after the add, so lines of SKUs A, B, A get 1, 1, 2.
                article.Index = articulos.Where(x => x.IDSKUEmpresa == ordenLinea.SKUEmpresa.ID).Count();
            }

            return articulos;
        }


        /// <summary>
        /// Implemented by the main provider, which reads live stock, and by the static one, whose
        /// GetStockResponse throws.
        /// </summary>
        public interface IRootDataProvider
        {
            RootBaseData LoadRootData(List<long> skusEmpresa, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long IDSucursalFacturado);
            Tuple<Dictionary<long, SKUEmpresaSelectionData>, List<Common.BL.Model.ConsultaStock>> GetStockResponse(List<long> lstIDSKU, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long facturaID);

        }


    }

    public class RootBaseData
    {
        public Dictionary<long, SKUEmpresaSelectionData> SKUData { get; set; }

        /// <summary>
        /// The main provider's LoadRootData reads Item1 of each tuple as the SKU's ordered
        /// quantity.
        /// </summary>
        public Dictionary<long, System.Tuple<int, long>> CantidadesPedidas { get; set; }

        public Dictionary<long, System.Tuple<decimal?, decimal?>> UbicacionesSucursales { get; set; }

        public Dictionary<long, Imagen> ImgData { get; set; }

        /// <summary>
        /// Keyed by SKU ID. The main provider fills it from stock and LoadStaticData fills it from
        /// order lines, while the static provider leaves it null.
        /// </summary>
        public Dictionary<long, StockSelectionData> SucursalData { get; set; }
    }

    public class StockSelectionData
    {
        public List<SucursalCheckedData> Sucursales { get; set; }
        public int CantidadPedida { get; set; }
        /// <summary>
        /// Every code path here that creates an entry sets pending equal to ordered.
        /// </summary>
        public int CantidadPendiente { get; set; }
    }

    public class SucursalCheckedData
    {
        public bool IsChecked { get; set; }

        public Sucursal Sucursal { get; set; }

        public double CantidadTotal { get; set; }

        public override string ToString()
        {
            // The null-conditional access prints an empty name when Sucursal is null, and branch X
            // with 5 units shows as X (5).
            return string.Format("{0} ({1})", Sucursal?.Nombre, CantidadTotal);
        }
    }
}
