/*
 * Builds the editing data for a web order from live stock: SKU details, ordered totals, images
 * with their URLs, branch locations, and for each SKU the branches that still have stock to
 * assign. LoadRootData calls GetStockResponse first and then groups the filtered stock rows it
 * returns by SKU into SucursalData. The invoice ID used for the stock query comes from the
 * constructor, not from the caller of LoadRootData.
 */
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.ParamObjects;

namespace MileLio.Commons.UI.OMS
{
    public class RootDataMainProvider : RootEditData.IRootDataProvider
    {
        private MileLio.Common.BL.CommonFacade Facade { get; set; }

        private EntityID<OrdenWeb> IDOrdenWeb { get; set; }

        private EntityID<MileLio.Entities.Factura> IDFactura { get; set; }

        public RootDataMainProvider(MileLio.Common.BL.CommonFacade facade, EntityID<OrdenWeb> ordenWeb, EntityID<MileLio.Entities.Factura> factura)
        {
            this.Facade = facade;
            this.IDOrdenWeb = ordenWeb;
            this.IDFactura = factura;
        }

        public RootBaseData LoadRootData(List<long> skusEmpresa, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long IDSucursalFacturado)
        {
            RootBaseData rootData = new RootBaseData();

            var stockData = new Dictionary<long, StockSelectionData>();

            var skuResult = this.GetStockResponse(skusEmpresa, esFacturaSuspendida, factCantidades, this.IDFactura.ID);

            var stockResult = skuResult.Item2;
            rootData.SKUData = skuResult.Item1;

            rootData.CantidadesPedidas = this.Facade.GetTotalAmountsForWebOrderEditing(this.IDOrdenWeb);

            // Image URLs are fetched in one batch for all images and written onto the image
            // objects, with null passed to GetValue as the default for an image ID missing from
            // the URL result.
            var imgData = this.Facade.GetImagenesSKUForWebOrderEditing(skusEmpresa);

            var imgurls = this.Facade.GetURLImages(imgData.Values.Select(x => new EntityID<Imagen>(x.IDImagen)).ToList());
            imgData.Values.ToList().ForEach(x => x.ImageURL = imgurls.GetValue(x.IDImagen, null));

            rootData.ImgData = imgData;
            rootData.UbicacionesSucursales = this.Facade.GetUbicacionesSucursalesForWebOrderEditing();

            var grouped = stockResult.GroupBy(x => x.IDSkuEmpresa);
            foreach (var group in grouped)
            {
                var skusEmpresaId = group.Key;

                // Available quantity is deposit minus reserved, and branches with nothing
                // available are left out of the SKU's list.
                var skussucursales = group.Select(x => new SucursalCheckedData() { IsChecked = false, CantidadTotal = x.CantDeposito - x.CantReservada, Sucursal = x.Sucursal });

                var skussucursaleslst = skussucursales.Where(x => x.CantidadTotal > 0).ToList();

                // Ordered and pending both start at Item1 of the SKU's ordered total, and the
                // indexer throws if that SKU has no entry. A SKU with no stock row in any branch
                // gets no SucursalData entry.
                var stockChecked = new StockSelectionData()
                {
                    Sucursales = skussucursaleslst,
                    CantidadPedida = rootData.CantidadesPedidas[skusEmpresaId].Item1,
                    CantidadPendiente = rootData.CantidadesPedidas[skusEmpresaId].Item1
                };
                stockData.Add(skusEmpresaId, stockChecked);
            }

            rootData.SucursalData = stockData;

            return rootData;
        }

        /// <summary>
        /// Loads the SKUs without images, then their assignable stock rows, drops rows whose
        /// available amount is below zero, and adds the invoiced amount back to deposit for SKUs
        /// that do not count stock. Only rows left with an amount above zero are returned, together
        /// with the SKUs keyed by ID.
        /// </summary>
        public Tuple<Dictionary<long, SKUEmpresaSelectionData>, List<Common.BL.Model.ConsultaStock>> GetStockResponse(List<long> lstIDSKU, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long facturaID)
        {
            ProductoFilterParam filtro = new ProductoFilterParam
            {
                IncluirImagen = false,
                IdsSKUsEmpresa = lstIDSKU
            };

            List<SKUEmpresaSelectionData> skus = Facade.GetSKUsEmpresaByFilter(filtro, null, null, false, false, null, false, null, null, false, true);
            List<Common.BL.Model.ConsultaStock> consultastock = Facade.GetVWStockActualAsignableOMSData(skus.Select(x => x.ID).ToList());
            var stockNoNegativo = consultastock.Where(y => (y.CantDeposito - y.CantReservada) >= 0).ToList();
            var skussdict = skus.ToDictionary(x => x.ID);
            foreach (var item in stockNoNegativo)
            {
                double entregado = 0;
                // TryGetValue leaves entregado at 0 when the SKU is not in factCantidades.
                // Example: deposit 5, reserved 5 and entregado 2 on a SKU that does not count
                // stock gives 7 - 5 = 2, so the row is kept; the same row on a SKU that counts
                // stock stays at 0 and is dropped by the final filter.
                factCantidades.TryGetValue(item.IDSkuEmpresa, out entregado);
                if (!skussdict[item.IDSkuEmpresa].ContabilizaStock)
                {
                    // This edits the stock row object in place, so the returned list carries the
                    // raised deposit.
                    item.CantDeposito += entregado;
                }
            }
            return new Tuple<Dictionary<long, SKUEmpresaSelectionData>, List<Common.BL.Model.ConsultaStock>>(skussdict, stockNoNegativo.Where(y => (y.CantDeposito - y.CantReservada) > 0).ToList());
        }


    }
}
