/*
 * Builds the editing data for a web order without reading stock: SKU details for the SKU list
 * given to the constructor, images with URLs, ordered totals and branch locations. SucursalData is
 * left unset here, and LoadStaticData in RootEditData fills it from the order lines after calling
 * this provider.
 */
using MileLio.Commons.Utils;
using MileLio.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.ParamObjects;


namespace MileLio.Commons.UI.OMS
{
    public class RootDataStaticProvider : RootEditData.IRootDataProvider
    {
        private MileLio.Common.BL.CommonFacade Facade { get; set; }
        
        private EntityID<OrdenWeb> IDOrdenWeb { get; set; }
        
        private List<long> SKUIDList { get; set; }

        public RootDataStaticProvider(MileLio.Common.BL.CommonFacade facade, EntityID<OrdenWeb> ordenWeb, List<long> lstIDSKU)
        {
            this.Facade = facade;
            this.IDOrdenWeb = ordenWeb;
            this.SKUIDList = lstIDSKU;
        }

        /// <summary>
        /// This provider has no stock query, and any call throws NotSupportedException.
        /// </summary>
        public Tuple<Dictionary<long, SKUEmpresaSelectionData>, List<MileLio.Common.BL.Model.ConsultaStock>> GetStockResponse(List<long> lstIDSKU, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long facturaID)
        {
            throw new NotSupportedException();
        }
                
        public RootBaseData LoadRootData(List<long> skusEmpresa, bool esFacturaSuspendida, Dictionary<long, double> factCantidades, long IDSucursalFacturado)
        {
            ProductoFilterParam filtro = new ProductoFilterParam
            {
                IncluirImagen = false,
                IdsSKUsEmpresa = this.SKUIDList
            };

            // The SKU query uses the constructor's list, while the image query below uses the
            // skusEmpresa argument.
            List<SKUEmpresaSelectionData> skus = Facade.GetSKUsEmpresaByFilter(filtro, null, null, false, false, null, false, null, null, false, false);

            var imgData = this.Facade.GetImagenesSKUForWebOrderEditing(skusEmpresa);
            var imgurls = this.Facade.GetURLImages(imgData.Values.Select(x => new EntityID<Imagen>(x.IDImagen)).ToList());
            imgData.Values.ToList().ForEach(x => x.ImageURL = imgurls.GetValue(x.IDImagen, null));

            return new RootBaseData()
            {
                SKUData = skus.ToDictionary(x => x.ID),
                ImgData = imgData,
                CantidadesPedidas = this.Facade.GetTotalAmountsForWebOrderEditing(this.IDOrdenWeb),
                UbicacionesSucursales = this.Facade.GetUbicacionesSucursalesForWebOrderEditing(),
            };
        }
    }
}
