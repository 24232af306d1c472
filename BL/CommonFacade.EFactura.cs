using System;
using System.Collections.Generic;
using System.Linq;
using MileLio.Common.BL.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// The e-invoice import screens (src/eFactura): the electronic invoices (CFE) that suppliers
    /// sent to the company (EFactura, with their EFacturaDetalle lines, as the tax authority's
    /// interface leaves them) are listed and turned into purchase invoices.
    /// </summary>
    public partial class CommonFacade
    {
        /// <summary>The CFE type codes of the tax authority and what the screens call them.</summary>
        private static readonly Dictionary<int, CFEDataTipoCFE> TiposCFE = new Dictionary<int, CFEDataTipoCFE>
        {
            [101] = CFEDataTipoCFE.eTicket,
            [102] = CFEDataTipoCFE.eTicketNotaCredito,
            [103] = CFEDataTipoCFE.eTicketNotaDebito,
            [111] = CFEDataTipoCFE.eFactura,
            [112] = CFEDataTipoCFE.eFacturaNotaCredito,
            [113] = CFEDataTipoCFE.eFacturaNotaDebito,
            [181] = CFEDataTipoCFE.eRemito,
            [182] = CFEDataTipoCFE.eResguardo
        };

        /// <summary>The VAT rate of a line by its billing indicator: 1 exempt, 2 minimum rate, 3 basic rate.</summary>
        private static decimal? TasaIVAIndicador(int? indicador)
        {
            switch (indicador)
            {
                case 1: return 0m;
                case 2: return 10m;
                case 3: return 22m;
                default: return null;
            }
        }

        /// <summary>The e-invoices received with an issue date in the period (whole days), newest first.</summary>
        public List<EFacturaSelectionData> GetEFacturas(DateTime fechaDesde, DateTime fechaHasta, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var filas = LectorFilas.Leer<EFacturaSelectionData>(ctx, @"SELECT IDEFactura AS ID, FEEMIRznSoc, FEEMIRUCEmisor, FEEMIDomFiscal, FEIDDocTipoCFE, FEIDDocFmaPago,
                        FETOTTpoMoneda, FETOTMntTotal, FETOTMntTotRetenido, FEAdenda, IDFacturaCompra AS IDFacturaCompraImportada
                    FROM EFactura WHERE FEIDDocFchEmis >= @desde AND FEIDDocFchEmis < @hasta ORDER BY FEIDDocFchEmis DESC, IDEFactura DESC",
                    new { desde = fechaDesde.Date, hasta = fechaHasta.Date.AddDays(1) });
                foreach (var f in filas)
                {
                    f.IsImportada = f.IDFacturaCompraImportada.HasValue;
                    f.TipoCFEDescripcion = TiposCFE.TryGetValue(f.FEIDDocTipoCFE, out var tipo) ? tipo : CFEDataTipoCFE.eFactura;
                }
                return filas;
            }
        }

        /// <summary>
        /// The lines of the e-invoice with their prices: unit price net of its discount without
        /// VAT (also DETPrecioUnitario), with VAT at the line's rate, and the line total.
        /// </summary>
        public List<EFacturaDetalleSelectionData> GetEFacturaDetalle(EFacturaSelectionData eFactura, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var filas = LectorFilas.Leer<DetalleEFacturaFila>(ctx, @"SELECT IDEFacturaDetalle, DETNomItem, DETCantidad, DETIndFact, DETPrecioUnitario, DETDescuentoMonto
                    FROM EFacturaDetalle WHERE IDEFactura = @id ORDER BY DETNroLinDet, IDEFacturaDetalle", new { id = eFactura.ID });
                return filas.Select(f =>
                {
                    var cantidad = f.DETCantidad ?? 0;
                    var neto = cantidad == 0 ? f.DETPrecioUnitario : Math.Round(f.DETPrecioUnitario - f.DETDescuentoMonto / (decimal)cantidad, 4);
                    var tasa = TasaIVAIndicador(f.DETIndFact);
                    return new EFacturaDetalleSelectionData
                    {
                        ID = f.IDEFacturaDetalle,
                        DETNomItem = f.DETNomItem,
                        DETCantidad = f.DETCantidad,
                        DETIndFact = f.DETIndFact,
                        DETPrecioUnitario = neto,
                        PrecioUnitarioSinIVA = neto,
                        PrecioUnitarioConIVA = Math.Round(neto * (1 + (tasa ?? 0) / 100m), 2),
                        TotalLinea = Math.Round(neto * (decimal)cantidad, 2),
                        TasaIVAEFactura = tasa
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// Gives each line the SKU (and its VAT rate) that the supplier's item (its code, else its
        /// name) was imported as before.
        /// </summary>
        public void SetCodigosMilelioMapeadosParaDetalle(List<EFacturaDetalleSelectionData> detalles, long idProveedor, QueryHelper queryHelper = null)
        {
            if (detalles == null || !detalles.Any())
                return;
            using (var ctx = AbrirContexto(queryHelper))
            {
                var f = new FiltroSql();
                var mapeos = LectorFilas.Leer<MapeoDetalleFila>(ctx, $@"SELECT d.IDEFacturaDetalle, m.IDSKUEmpresa, i.Tasa
                    FROM EFacturaDetalle d
                    JOIN MapeoCodigoProveedor m ON m.IDProveedor = {f.Param(idProveedor)} AND m.CodigoProveedor = coalesce(nullif(trim(d.DETCodItem), ''), trim(d.DETNomItem))
                    JOIN SKUEmpresa se ON se.IDSKUEmpresa = m.IDSKUEmpresa
                    JOIN ProductoEmpresa pe ON pe.IDProductoEmpresa = se.IDProductoEmpresa
                    LEFT JOIN Impuesto i ON i.IDImpuesto = pe.IDImpuesto
                    WHERE d.IDEFacturaDetalle IN ({f.Lista(detalles.Select(x => x.ID))})", f.Parametros)
                    .ToDictionary(x => x.IDEFacturaDetalle);
                foreach (var d in detalles)
                    if (mapeos.TryGetValue(d.ID, out var m))
                    {
                        d.IDSKUEmpresa = m.IDSKUEmpresa;
                        d.TasaIVAMilelio = m.Tasa.HasValue ? (decimal)m.Tasa.Value : 0m;
                    }
            }
        }

        /// <summary>
        /// Imports the e-invoice as a purchase invoice with the lines it carries (see
        /// ImportEFacturaCompraMgr); the e-invoice then counts as imported.
        /// </summary>
        public EntityID<FacturaCompra> ImportarEFactura(EFacturaSelectionData eFactura, ImportEFacturaCompraMgr.ImportEFacturaParams parametros, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
            {
                var id = new ImportEFacturaCompraMgr(this).Importar(ctx, eFactura, parametros);
                eFactura.IDFacturaCompraImportada = id.ID;
                eFactura.IsImportada = true;
                return id;
            }
        }

        /// <summary>The purchase invoice, as the purchase invoice screen opens it; empty when there is none.</summary>
        public List<FacturaCompraSelectionData> GetFacturaCompra(EntityID<FacturaCompra> facturaCompra, QueryHelper queryHelper = null)
        {
            using (var ctx = AbrirContexto(queryHelper))
                return LectorFilas.Leer<FacturaCompraSelectionData>(ctx, SqlFacturasCompra + " WHERE fc.IDFacturaCompra = @id", new { id = facturaCompra.ID });
        }

        /// <summary>
        /// Saves the supplier with its company data. The name is required, and the code and tax
        /// number must not be another supplier's.
        /// </summary>
        public void SaveProveedor(Proveedor proveedor, QueryHelper queryHelper = null)
        {
            if (proveedor == null)
                throw new ErrorDeProgramacionException("No hay proveedor para guardar.");
            if (string.IsNullOrWhiteSpace(proveedor.Nombre))
                throw new BusinessException("El nombre del proveedor es obligatorio.");
            using (var ctx = AbrirContexto(queryHelper))
                ctx.EnTransaccion(() =>
                {
                    var otro = ctx.Escalar(@"SELECT Nombre FROM Proveedor WHERE IDProveedor <> @id AND
                        ((@codigo <> '' AND Codigo = @codigo COLLATE NOCASE) OR (@rut <> '' AND NumRegImpositivo = @rut))",
                        new { id = proveedor.ID, codigo = proveedor.Codigo?.Trim() ?? "", rut = proveedor.NumRegImpositivo?.Trim() ?? "" });
                    if (otro != null)
                        throw new BusinessException($"Ya existe el proveedor {otro} con ese código o número de registro.");
                    ctx.Guardar(proveedor);
                    if (Empresa != null)
                        ctx.Ejecutar("UPDATE Proveedor SET IDEmpresa = coalesce(IDEmpresa, @empresa) WHERE IDProveedor = @id", new { empresa = Empresa.ID, id = proveedor.ID });
                });
        }

        /// <summary>
        /// The means of payment enabled at the session's branch (all of them when the branch
        /// enables none in particular, or there is no branch), by name.
        /// </summary>
        public List<TipoMedioPago> GetTiposMedioPagoSucursalHabilitados(QueryHelper queryHelper = null)
        {
            var todos = GetAllEmptyObject<TipoMedioPago>(queryHelper);
            if (Sucursal == null)
                return todos.OrderBy(x => x.Nombre).ToList();
            using (var ctx = AbrirContexto(queryHelper))
            {
                var habilitados = new HashSet<long>();
                var alguno = false;
                using (var cmd = ctx.Comando("SELECT IDTipoMedioPago, Habilitado FROM TipoMedioPagoSucursal WHERE IDSucursal = @id", new { id = Sucursal.ID }))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        alguno = true;
                        if (r.GetInt64(1) != 0)
                            habilitados.Add(r.GetInt64(0));
                    }
                return todos.Where(x => !alguno || habilitados.Contains(x.ID)).OrderBy(x => x.Nombre).ToList();
            }
        }

        private class DetalleEFacturaFila
        {
            public long IDEFacturaDetalle { get; set; }
            public string DETNomItem { get; set; }
            public double? DETCantidad { get; set; }
            public int? DETIndFact { get; set; }
            public decimal DETPrecioUnitario { get; set; }
            public decimal DETDescuentoMonto { get; set; }
        }

        private class MapeoDetalleFila
        {
            public long IDEFacturaDetalle { get; set; }
            public long IDSKUEmpresa { get; set; }
            public double? Tasa { get; set; }
        }
    }
}
