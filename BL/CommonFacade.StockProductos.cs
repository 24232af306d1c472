using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MileLio.Common.BL.ParamObjects;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Products and SKUs of the stock screens: a SKUEmpresa is found by ID, by one of its barcodes
    /// or through the product filter, always within the session's company (when there is one), and
    /// only the active ones (ProductoEmpresa.Activo and a SKU not Inactivo) unless asked otherwise.
    /// </summary>
    public partial class CommonFacade
    {
        private const string SqlSKUsEmpresa = @"SELECT se.IDSKUEmpresa FROM SKUEmpresa se
            JOIN SKU s ON s.IDSKU = se.IDSKU
            JOIN ProductoEmpresa pe ON pe.IDProductoEmpresa = se.IDProductoEmpresa
            JOIN Producto p ON p.IDProducto = pe.IDProducto
            WHERE ";

        /// <summary>
        /// The SKUs that meet the filter, as search rows. Calidades and unidades de gestión, when
        /// given, are the ones allowed. With incluirCategorias the rows carry the category values;
        /// with incluirPrecios (or GetPrecioWorkInProgress, from the first current list of the
        /// session's branch) the price of the list; with withStockDisponible only SKUs with units in
        /// the branch (the session's when none is given) are found; with sucursalStock the rows carry
        /// the units in that branch; showActivos leaves out inactive ones whatever the filter says. Weights are not kept, so includePeso changes nothing.
        /// </summary>
        public List<SKUEmpresaSelectionData> GetSKUsEmpresaByFilter(ProductoFilterParam filtro, List<Calidad> CalidadesFilter = null,
            List<UnidadGestion> AllAvailablesEstructuras = null, bool incluirCategorias = false, bool incluirPrecios = false,
            EntityID<ListaPrecio> listaPrecio = null, bool GetPrecioWorkInProgress = false, EntityID<Sucursal> sucursalStock = null,
            QueryHelper QHelper = null, bool withStockDisponible = false, bool showActivos = false, bool includePeso = false)
        {
            filtro = filtro ?? new ProductoFilterParam();
            using (var ctx = AbrirContexto(QHelper))
            {
                var f = FiltroSKUs(filtro.IncluirInactivos && !showActivos, CalidadesFilter, AllAvailablesEstructuras);
                if (filtro.IdsSKUsEmpresa != null)
                    f.Y($"se.IDSKUEmpresa IN ({f.Lista(filtro.IdsSKUsEmpresa)})");
                var codigos = (filtro.CodigosBarraSKU ?? new List<string>()).ToList();
                if (!string.IsNullOrWhiteSpace(filtro.CodigoBarraSKU))
                    codigos.Add(filtro.CodigoBarraSKU);
                if (filtro.CodigosBarraSKU != null || codigos.Count > 0)
                    f.Y($"se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM CodigoBarra WHERE upper(trim(CodigoBarras)) IN ({f.Lista(codigos.Select(c => c.Trim().ToUpperInvariant()))}))");
                var codigosProducto = (filtro.CodigosInternoProducto ?? new List<string>()).Where(c => !string.IsNullOrWhiteSpace(c)).ToList();
                if (codigosProducto.Count > 0)
                    f.Y($"upper(trim(p.CodigoInterno)) IN ({f.Lista(codigosProducto.Select(c => c.Trim().ToUpperInvariant()))})");
                if (filtro.IDProducto.HasValue)
                    f.Y("p.IDProducto = " + f.Param(filtro.IDProducto.Value));
                if (!string.IsNullOrWhiteSpace(filtro.Nombre))
                {
                    var nombre = f.Contiene(filtro.Nombre);
                    f.Y($"p.Nombre LIKE {nombre} ESCAPE '\\' OR s.Nombre LIKE {nombre} ESCAPE '\\'");
                }
                if (!string.IsNullOrWhiteSpace(filtro.BusquedaTodosLosCampos))
                {
                    var texto = f.Contiene(filtro.BusquedaTodosLosCampos);
                    f.Y($@"p.CodigoInterno LIKE {texto} ESCAPE '\' OR p.Nombre LIKE {texto} ESCAPE '\' OR p.Descripcion LIKE {texto} ESCAPE '\'
                        OR s.Nombre LIKE {texto} ESCAPE '\' OR se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM CodigoBarra WHERE CodigoBarras LIKE {texto} ESCAPE '\')");
                }
                if (filtro.UnidadGestion != null)
                    f.Y("p.IDUnidadGestion = " + f.Param(filtro.UnidadGestion.ID));
                if (filtro.Temporada != null)
                    f.Y($"coalesce(s.IDTemporada, p.IDTemporada) = {f.Param(filtro.Temporada.ID)}");
                if (filtro.Talle != null)
                    f.Y("s.IDTalle = " + f.Param(filtro.Talle.ID));
                if (filtro.Calidad != null)
                    f.Y("se.IDCalidad = " + f.Param(filtro.Calidad.ID));
                if (filtro.Proveedor != null)
                    f.Y("pe.IDProveedor = " + f.Param(filtro.Proveedor.ID));
                foreach (var c in (filtro.Filters ?? new List<Model.Filters.CategoriaValorFilter>()).Where(c => c.Categoria != null))
                    f.Y($@"EXISTS (SELECT 1 FROM CategoriaProductoValor v WHERE v.IDCategoria = {f.Param(c.Categoria.ID)}
                        AND upper(trim(v.Valor)) = {f.Param((c.Valor ?? "").Trim().ToUpperInvariant())} AND (v.IDSKU = s.IDSKU OR v.IDProducto = p.IDProducto))");
                if (withStockDisponible)
                {
                    var idSucursal = sucursalStock?.ID ?? Sucursal?.ID;
                    if (!idSucursal.HasValue)
                        throw new ErrorDeProgramacionException("Para buscar artículos con stock disponible hace falta una sucursal.");
                    f.Y($@"(SELECT coalesce(sum(m.Cantidad), 0) FROM MovimientoStock m JOIN Deposito d ON d.IDDeposito = m.IDDeposito
                        WHERE m.IDSKUEmpresa = se.IDSKUEmpresa AND d.IDSucursal = {f.Param(idSucursal.Value)}) > 0");
                }

                var ids = IDsDe(ctx, SqlSKUsEmpresa + f.Where, f.Parametros);
                var skus = CargarSKUsEmpresa(ids, QHelper, incluirCategorias);
                var filas = DatosSKUs(ctx, skus, incluirCategorias, filtro.IncluirImagen);

                var idLista = listaPrecio?.ID;
                if (idLista == null && GetPrecioWorkInProgress && Sucursal != null)
                    idLista = GetPrimeraListaPrecioSucursalVigente(Sucursal.GetEntityID(), QHelper)?.ListaPrecio?.ID;
                if ((incluirPrecios || GetPrecioWorkInProgress) && idLista.HasValue)
                    PonerPrecios(ctx, filas, idLista.Value);
                if (sucursalStock != null && filas.Count > 0)
                {
                    var stock = GetConsultaStockSKUsEmpresa(filas, new List<long> { sucursalStock.ID }, false, queryHelper: QHelper)
                        .ToDictionary(x => x.IDSkuEmpresa, x => x.CantDeposito);
                    filas.ForEach(x => x.StockSucursal = stock.GetValue(x.ID));
                }
                return filas;
            }
        }

        /// <summary>
        /// The SKUs with those IDs, each with its SKU and product, company product, quality,
        /// barcodes and size (and category values with incluirCategorias); the inactive ones only
        /// with includeIsActivo_FALSE. IDs that match nothing are left out.
        /// </summary>
        public List<SKUEmpresa> GetSKUsEmpresaByIDs(List<EntityID<SKUEmpresa>> ids, bool includeIsActivo_FALSE = false, QueryHelper queryHelper = null, bool incluirCategorias = false)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = FiltroSKUs(includeIsActivo_FALSE, null, null);
                f.Y($"se.IDSKUEmpresa IN ({f.Lista((ids ?? new List<EntityID<SKUEmpresa>>()).Where(x => x != null).Select(x => x.ID))})");
                return CargarSKUsEmpresa(IDsDe(ctx, SqlSKUsEmpresa + f.Where, f.Parametros), queryHelper, incluirCategorias);
            }
        }

        /// <summary>
        /// The SKU one of whose barcodes is the code (blanks and letter case aside), among the
        /// allowed calidades and unidades de gestión (with its category values when asked); null
        /// when there is none.
        /// </summary>
        public SKUEmpresa GetSKUEmpresaByCodigoBarras(string codigoBarras, List<Calidad> calidades = null, List<UnidadGestion> unidadesGestion = null, bool soloActivos = true,
            QueryHelper queryHelper = null, bool incluirCategorias = false)
        {
            if (string.IsNullOrWhiteSpace(codigoBarras))
                return null;
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = FiltroSKUs(!soloActivos, calidades, unidadesGestion);
                f.Y($"se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM CodigoBarra WHERE upper(trim(CodigoBarras)) = {f.Param(codigoBarras.Trim().ToUpperInvariant())})");
                return CargarSKUsEmpresa(IDsDe(ctx, SqlSKUsEmpresa + f.Where, f.Parametros), queryHelper, incluirCategorias).FirstOrDefault();
            }
        }

        /// <summary>
        /// The SKU to invoice or send, by ID or else by barcode, with what a document line needs
        /// (its tax, image, category values); null when it is not found among the allowed ones.
        /// </summary>
        public SKUEmpresa GetSKUEmpersaForFacturacion(EntityID<SKUEmpresa> idSKUEmpresa, string codigoBarras, List<Calidad> calidades, List<UnidadGestion> unidadesGestion,
            bool incluirInactivos = false, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = FiltroSKUs(incluirInactivos, calidades, unidadesGestion);
                if (idSKUEmpresa != null)
                    f.Y("se.IDSKUEmpresa = " + f.Param(idSKUEmpresa.ID));
                else if (!string.IsNullOrWhiteSpace(codigoBarras))
                    f.Y($"se.IDSKUEmpresa IN (SELECT IDSKUEmpresa FROM CodigoBarra WHERE upper(trim(CodigoBarras)) = {f.Param(codigoBarras.Trim().ToUpperInvariant())})");
                else
                    return null;
                var sku = CargarSKUsEmpresa(IDsDe(ctx, SqlSKUsEmpresa + f.Where, f.Parametros), queryHelper, true).FirstOrDefault();
                if (sku != null)
                    LoadPropertiesIfNull(sku, queryHelper, x => x.ProductoEmpresa.Impuesto, x => x.ProductoEmpresa.Producto.ImagenPrincipal);
                return sku;
            }
        }

        /// <summary>
        /// The company product whose product has that internal code or GTIN (blanks and letter case
        /// aside), with its SKUs; with soloActivos only an active one. Null when there is none.
        /// </summary>
        public ProductoEmpresa GetProductoEmpresaByCoditoInternoOrGTIN(string codigo, bool soloActivos = true, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(codigo))
                return null;
            var f = new FiltroSql();
            var c = f.Param(codigo.Trim().ToUpperInvariant());
            f.Y($"IDProducto IN (SELECT IDProducto FROM Producto WHERE upper(trim(CodigoInterno)) = {c} OR upper(trim(GTIN)) = {c})");
            if (Empresa != null)
                f.Y("IDEmpresa = " + f.Param(Empresa.ID));
            f.YSi(soloActivos, "Activo = 1");
            return GetObjects<ProductoEmpresa>(f.Where, f.Parametros, queryHelper, false, false,
                x => x.Producto, x => x.SKUsEmpresa[0].CodigoInterno, x => x.SKUsEmpresa[0].SKU).FirstOrDefault();
        }

        /// <summary>
        /// The first <paramref name="maxToGet"/> SKUs whose product code, name, description, SKU name
        /// or a barcode holds the text; those with units in the branch (when given) come first.
        /// </summary>
        public Task<List<SKUEmpresaSelectionData>> QuickFindProductos(string texto, EntityID<Sucursal> sucursal, int maxToGet, QueryHelper queryHelper = null)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return Task.FromResult(new List<SKUEmpresaSelectionData>());
            var filas = GetSKUsEmpresaByFilter(new ProductoFilterParam { BusquedaTodosLosCampos = texto, IncluirImagen = true }, sucursalStock: sucursal, QHelper: queryHelper);
            return Task.FromResult(filas.OrderByDescending(x => x.StockSucursal > 0).Take(maxToGet).ToList());
        }

        /// <summary>The structure of the management unit: the categories its products are described by, in order.</summary>
        public static List<EstructuraUnidadGestion> GetAllEstructurasUnidadGestionForSKU(EntityID<UnidadGestion> unidadGestion, List<UnidadGestion> unidadesGestion)
        {
            var ug = unidadGestion == null ? null : (unidadesGestion ?? new List<UnidadGestion>()).FirstOrDefault(x => x.ID == unidadGestion.ID);
            if (ug == null)
                return new List<EstructuraUnidadGestion>();
            return (ug.Estructura ?? new TrackableCollection<EstructuraUnidadGestion>()).Where(x => x.Categoria != null).OrderBy(x => x.Orden).ToList();
        }

        /// <summary>The categories of the management unit's structure, each once.</summary>
        public static List<CategoriaProducto> GetCategoriasDeUnidadGestion(UnidadGestion unidadGestion, List<UnidadGestion> unidadesGestion)
        {
            return GetAllEstructurasUnidadGestionForSKU(unidadGestion.GetEntityID(), unidadesGestion)
                .Select(x => x.Categoria).GroupBy(x => x.ID).Select(g => g.First()).ToList();
        }

        #region Images

        /// <summary>The thumbnails of the images, by ID; those without one are left out.</summary>
        public Dictionary<long, byte[]> GetThumbnailImages(List<long> idsImagenes, QueryHelper queryHelper = null)
        {
            return LeerImagenes(idsImagenes, "Thumbnail", r => (byte[])r, queryHelper);
        }

        /// <summary>The web addresses of the images, by ID; those without one are left out.</summary>
        public Dictionary<long, string> GetURLImages(List<EntityID<Imagen>> imagenes, QueryHelper queryHelper = null)
        {
            return LeerImagenes((imagenes ?? new List<EntityID<Imagen>>()).Where(x => x != null).Select(x => x.ID), "ImageURL", r => (string)r, queryHelper);
        }

        public string GetURLImage(EntityID<Imagen> imagen, QueryHelper queryHelper = null)
        {
            return GetURLImages(new List<EntityID<Imagen>> { imagen }, queryHelper).GetValue(imagen?.ID ?? 0, null);
        }

        /// <summary>The image itself; null when there is none.</summary>
        public byte[] GetFullSizeImage(long idImagen, QueryHelper queryHelper = null)
        {
            return LeerImagenes(new[] { idImagen }, "Img", r => (byte[])r, queryHelper).GetValue(idImagen, null);
        }

        private Dictionary<long, T> LeerImagenes<T>(IEnumerable<long> ids, string columna, Func<object, T> valor, QueryHelper queryHelper)
        {
            var resultado = new Dictionary<long, T>();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var sql = $"SELECT IDImagen, [{columna}] FROM Imagen WHERE IDImagen IN ({f.Lista(ids ?? Enumerable.Empty<long>())}) AND [{columna}] IS NOT NULL";
                using (var cmd = ctx.Comando(sql, f.Parametros))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        resultado[r.GetInt64(0)] = valor(r.GetValue(1));
            }
            return resultado;
        }

        #endregion

        /// <summary>
        /// The conditions every SKU search shares: the session's company, the active ones unless
        /// inactive ones are wanted, the allowed calidades and unidades de gestión.
        /// </summary>
        private FiltroSql FiltroSKUs(bool incluirInactivos, List<Calidad> calidades, List<UnidadGestion> unidadesGestion)
        {
            var f = new FiltroSql();
            if (Empresa != null)
                f.Y("pe.IDEmpresa = " + f.Param(Empresa.ID));
            if (!incluirInactivos)
                f.Y($"pe.Activo = 1 AND se.EstadoSKU <> {f.Param(EstadoSKU.Inactivo)}");
            if (calidades != null)
                f.Y($"se.IDCalidad IS NULL OR se.IDCalidad IN ({f.Lista(calidades.Select(x => x.ID))})");
            if (unidadesGestion != null)
                f.Y($"p.IDUnidadGestion IS NULL OR p.IDUnidadGestion IN ({f.Lista(unidadesGestion.Select(x => x.ID))})");
            return f;
        }

        private static List<long> IDsDe(Contexto ctx, string sql, object parametros)
        {
            var ids = new List<long>();
            using (var cmd = ctx.Comando(sql, parametros))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    ids.Add(r.GetInt64(0));
            return ids;
        }

        /// <summary>The SKUs with those IDs (in that order), with what their search rows and document lines show.</summary>
        private List<SKUEmpresa> CargarSKUsEmpresa(List<long> ids, QueryHelper queryHelper, bool incluirCategorias)
        {
            if (ids.Count == 0)
                return new List<SKUEmpresa>();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var skus = ctx.PorIDs(typeof(SKUEmpresa), ids).Values.Cast<SKUEmpresa>().ToList();
                ctx.CargarNavegacionesDirectas(skus);
                var rutas = new List<string[]>
                {
                    new[] { "SKU", "Producto", "UnidadGestion" }, new[] { "SKU", "Talle" }, new[] { "SKU", "Temporada" },
                    new[] { "ProductoEmpresa", "Producto" }, new[] { "ProductoEmpresa", "Proveedor" },
                };
                if (incluirCategorias)
                {
                    rutas.Add(new[] { "SKU", "Valores" });
                    rutas.Add(new[] { "SKU", "Producto", "ValoresCategoria" });
                }
                ctx.Incluir(skus, rutas, false);
                var orden = ids.Select((id, i) => new { id, i }).GroupBy(x => x.id).ToDictionary(g => g.Key, g => g.First().i);
                return skus.OrderBy(x => orden[x.ID]).ToList();
            }
        }

        /// <summary>The search rows of the SKUs, with the date their product went on sale and, when asked, the image's thumbnail.</summary>
        private List<SKUEmpresaSelectionData> DatosSKUs(Contexto ctx, List<SKUEmpresa> skus, bool incluirCategorias, bool incluirImagen)
        {
            var filas = skus.Select(DatoSKU).ToList();
            var f = new FiltroSql();
            var inicio = new Dictionary<long, DateTime?>();
            using (var cmd = ctx.Comando($"SELECT IDProductoEmpresa, FechaInicioVenta FROM ProductoEmpresa WHERE IDProductoEmpresa IN ({f.Lista(filas.Select(x => x.IDProductoEmpresa))})", f.Parametros))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    inicio[r.GetInt64(0)] = (DateTime?)ConversorValores.Leer(r.GetValue(1), typeof(DateTime?));
            var thumbnails = incluirImagen ? GetThumbnailImages(filas.Where(x => x.IDImagen.HasValue).Select(x => x.IDImagen.Value).ToList()) : null;
            foreach (var fila in filas)
            {
                fila.FechaInicioVenta = inicio.GetValue(fila.IDProductoEmpresa);
                if (!incluirCategorias)
                    fila.ValoresCategorias = new List<TuplaCategoriaValor>();
                if (thumbnails != null && fila.IDImagen.HasValue)
                    fila.Thumbnail = thumbnails.GetValue(fila.IDImagen.Value);
            }
            return filas;
        }
    }
}
