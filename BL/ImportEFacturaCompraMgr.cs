/*
 * Creates a purchase invoice from a received electronic invoice inside one EnTransaccion call.
 * Validar checks the request first. Importar then inserts the FacturaCompra header and one
 * FacturaCompraLinea per e-invoice detail, and refreshes the supplier-code-to-SKU mapping. It
 * records stock movements when the document type moves stock, and finally links the EFactura to
 * the new invoice. That link is what Validar reads to refuse a second import of the same
 * e-invoice. All SQL runs through the Contexto passed in; stock movements go through the facade's
 * RegistrarMovimiento.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Common.BL
{
    /// <summary>
    /// Turns a received e-invoice (EFactura) into a purchase invoice (FacturaCompra) of the
    /// supplier, with the grid's lines and the SKUs chosen for them; it remembers those SKUs for
    /// the supplier's items (MapeoCodigoProveedor) and, when the document type moves stock, puts
    /// the units in (or, for a return, takes them out of) the branch's sales warehouse.
    /// </summary>
    public class ImportEFacturaCompraMgr
    {
        /// <summary>What the import screen chose: where, from whom and how the invoice is paid.</summary>
        public class ImportEFacturaParams
        {
            /// <summary>
            /// TerminoPago and TipoMedioPago may be null here. Validar requires the medio for cash
            /// document types and the termino for all others.
            /// </summary>
            public ImportEFacturaParams(EntityID<Sucursal> sucursal, EntityID<POS> pos, EntityID<Proveedor> proveedor, string observaciones, string ordenDeCompra,
                TipoDocumento tipoDocumento, TerminoPago terminoPago, TipoMedioPago tipoMedioPago)
            {
                Sucursal = sucursal;
                POS = pos;
                Proveedor = proveedor;
                Observaciones = observaciones;
                OrdenDeCompra = ordenDeCompra;
                TipoDocumento = tipoDocumento;
                TerminoPago = terminoPago;
                TipoMedioPago = tipoMedioPago;
            }

            public EntityID<Sucursal> Sucursal { get; }
            public EntityID<POS> POS { get; }
            public EntityID<Proveedor> Proveedor { get; }
            public string Observaciones { get; }
            public string OrdenDeCompra { get; }
            public TipoDocumento TipoDocumento { get; }
            public TerminoPago TerminoPago { get; }
            public TipoMedioPago TipoMedioPago { get; }
        }

        /// <summary>
        /// Used only to register stock movements on the import's own Contexto.
        /// </summary>
        private readonly CommonFacade _Facade;

        internal ImportEFacturaCompraMgr(CommonFacade facade)
        {
            _Facade = facade;
        }

        /// <summary>
        /// Validation runs before EnTransaccion is called, so a rejected request opens no
        /// transaction.
        /// </summary>
        internal EntityID<FacturaCompra> Importar(Contexto ctx, EFacturaSelectionData eFactura, ImportEFacturaParams p)
        {
            Validar(ctx, eFactura, p);
            var lineas = eFactura.EFacturaDetalles;
            // A return (EsDevolucion) negates every stock quantity: 3 units on a return become a
            // movement of -3.
            var signo = p.TipoDocumento.EsDevolucion ? -1 : 1;
            return ctx.EnTransaccion(() =>
            {
                var ahora = DateTime.Now;
                // Header fields are re-read from the EFactura row. When no row is found, the date
                // falls back to now and serie and numero are inserted as null.
                var cabezal = LectorFilas.Leer<EFacturaFila>(ctx, "SELECT IDEFactura, FEIDDocFchEmis, FEIDDocSerie, FEIDDocNro FROM EFactura WHERE IDEFactura = @id", new { id = eFactura.ID }).FirstOrDefault();
                ctx.Ejecutar(@"INSERT INTO FacturaCompra (IDTipoDocumento, IDEmpresa, IDSucursal, IDPOS, IDProveedor, IDEFactura, Fecha, Serie, Numero, Moneda, Total,
                        Observaciones, OrdenDeCompra, IDTerminoPago, IDTipoMedioPago, FechaCreacion, IDUsuario)
                    VALUES (@tipo, (SELECT IDEmpresa FROM Sucursal WHERE IDSucursal = @sucursal), @sucursal, @pos, @proveedor, @efactura, @fecha, @serie, @numero, @moneda, @total,
                        @observaciones, @orden, @termino, @medio, @ahora, @usuario)",
                    new
                    {
                        tipo = p.TipoDocumento.ID, sucursal = p.Sucursal.ID, pos = p.POS.ID, proveedor = p.Proveedor.ID, efactura = eFactura.ID,
                        fecha = cabezal?.FEIDDocFchEmis ?? ahora, serie = cabezal?.FEIDDocSerie, numero = cabezal?.FEIDDocNro, moneda = eFactura.FETOTTpoMoneda,
                        total = eFactura.FETOTMntTotal, observaciones = p.Observaciones, orden = p.OrdenDeCompra, termino = p.TerminoPago?.ID, medio = p.TipoMedioPago?.ID,
                        ahora, usuario = ctx.Usuario?.ID
                    });
                // last_insert_rowid is per connection, so this must follow the header INSERT on
                // the same context with no other insert in between.
                var idFactura = (long)ctx.Escalar("SELECT last_insert_rowid()");
                var deposito = ctx.Escalar("SELECT IDDepositoVentas FROM Sucursal WHERE IDSucursal = @id", new { id = p.Sucursal.ID });
                // Checked before any line is written. A document type that does not move stock
                // needs no warehouse.
                if (p.TipoDocumento.MueveStock && deposito == null)
                    throw new BusinessException("La sucursal no tiene depósito de ventas donde ingresar la mercadería.");
                foreach (var linea in lineas)
                {
                    // The SKU chosen in the grid takes precedence over the stored IDSKUEmpresa.
                    // Validar has ensured one of them is present, so Value does not throw.
                    var idSku = linea.SKUEmpresaMilelio?.ID ?? linea.IDSKUEmpresa.Value;
                    // A missing quantity is stored, and moved, as 0.
                    var cantidad = linea.DETCantidad ?? 0;
                    ctx.Ejecutar(@"INSERT INTO FacturaCompraLinea (IDFacturaCompra, IDEFacturaDetalle, IDSKUEmpresa, Descripcion, Cantidad, PrecioUnitario, TasaIVA, IDSucursalCentroCostos)
                        VALUES (@idFactura, @detalle, @sku, @descripcion, @cantidad, @precio, @tasa, @centro)",
                        new { idFactura, detalle = linea.ID, sku = idSku, descripcion = linea.DETNomItem, cantidad, precio = linea.DETPrecioUnitario, tasa = linea.TasaIVAEFactura, centro = linea.IDSucursalCentroCostos });
                    // The supplier's item key is the trimmed item code, or the trimmed item name
                    // when the code is null or blank. If both are empty, no mapping is written.
                    var clave = ctx.Escalar("SELECT coalesce(nullif(trim(DETCodItem), ''), trim(DETNomItem)) FROM EFacturaDetalle WHERE IDEFacturaDetalle = @id", new { id = linea.ID }) as string;
                    if (!string.IsNullOrEmpty(clave))
                    {
                        // Delete-then-insert keeps one mapping per supplier and key, replacing any
                        // SKU chosen in an earlier import.
                        ctx.Ejecutar("DELETE FROM MapeoCodigoProveedor WHERE IDProveedor = @proveedor AND CodigoProveedor = @clave", new { proveedor = p.Proveedor.ID, clave });
                        ctx.Ejecutar("INSERT INTO MapeoCodigoProveedor (IDProveedor, CodigoProveedor, IDSKUEmpresa) VALUES (@proveedor, @clave, @sku)", new { proveedor = p.Proveedor.ID, clave, sku = idSku });
                    }
                    if (p.TipoDocumento.MueveStock)
                    {
                        // deposito is the raw scalar object; it is converted only on this path,
                        // where the earlier check guarantees it is not null.
                        var idDeposito = Convert.ToInt64(deposito, CultureInfo.InvariantCulture);
                        _Facade.RegistrarMovimiento(ctx, idSku, idDeposito, CommonFacade.UbicacionDefault(ctx, idDeposito),
                            signo * cantidad, TipoMovimientoStock.IngresoOrdenCompra, comentarios: "Factura de compra " + idFactura.ToString(CultureInfo.InvariantCulture));
                    }
                }
                // Setting IDFacturaCompra marks the e-invoice as imported, so a later Validar
                // rejects it.
                ctx.Ejecutar("UPDATE EFactura SET IDFacturaCompra = @idFactura WHERE IDEFactura = @id", new { idFactura, id = eFactura.ID });
                return new EntityID<FacturaCompra>(idFactura);
            });
        }

        private static void Validar(Contexto ctx, EFacturaSelectionData eFactura, ImportEFacturaParams p)
        {
            if (eFactura == null || p == null)
                throw new ErrorDeProgramacionException("Faltan la eFactura o los datos de la importación.");
            // coalesce turns an unimported row into 0, so a null result means only that the
            // EFactura row does not exist.
            var importada = ctx.Escalar("SELECT coalesce(IDFacturaCompra, 0) FROM EFactura WHERE IDEFactura = @id", new { id = eFactura.ID });
            if (importada == null)
                throw new BusinessException($"No existe la eFactura {eFactura.ID}.");
            if (Convert.ToInt64(importada, CultureInfo.InvariantCulture) != 0)
                throw new BusinessException($"La eFactura de {eFactura.FEEMIRznSoc} ya fue importada.");
            if (p.TipoDocumento == null)
                throw new BusinessException("Debe seleccionar un tipo de documento.");
            if (p.Sucursal == null || p.Sucursal.ID == 0)
                throw new BusinessException("Debe seleccionar una sucursal.");
            // The POS must belong to the chosen branch, not merely exist.
            if (p.POS == null || ctx.Escalar("SELECT 1 FROM POS WHERE IDPOS = @pos AND IDSucursal = @sucursal", new { pos = p.POS.ID, sucursal = p.Sucursal.ID }) == null)
                throw new BusinessException("Debe seleccionar un POS de la sucursal.");
            if (p.Proveedor == null || p.Proveedor.ID == 0)
                throw new BusinessException("Debe indicar el proveedor.");
            if (p.TipoDocumento.EsContado && p.TipoMedioPago == null)
                throw new BusinessException("Debe seleccionar un medio de pago.");
            if (!p.TipoDocumento.EsContado && p.TerminoPago == null)
                throw new BusinessException("Debe seleccionar un término de pago.");
            var lineas = eFactura.EFacturaDetalles ?? new List<EFacturaDetalleSelectionData>();
            if (!lineas.Any())
                throw new BusinessException("La eFactura no tiene líneas a importar.");
            // Any line with neither a grid SKU nor an IDSKUEmpresa blocks the whole import; the
            // message names at most five of them.
            var sinArticulo = lineas.Where(l => l.SKUEmpresaMilelio == null && !l.IDSKUEmpresa.HasValue).Select(l => l.DETNomItem).ToList();
            if (sinArticulo.Any())
                throw new BusinessException("Falta el código MileLio de: " + string.Join(", ", sinArticulo.Take(5)));
            // Any line whose TasasAreEqual is false stops the import; again, up to five item names
            // are listed.
            var distintas = lineas.Where(l => !l.TasasAreEqual).Select(l => l.DETNomItem).ToList();
            if (distintas.Any())
                throw new BusinessException("La tasa de IVA del codigo mileLio seleccionado no coincide con el IVA del articulo en eFactura: " + string.Join(", ", distintas.Take(5)));
        }

        /// <summary>The columns of an EFactura that the import copies to the purchase invoice.</summary>
        internal class EFacturaFila
        {
            /// <summary>
            /// Property names must match the SELECT's column names, because LectorFilas binds
            /// columns to properties by exact name.
            /// </summary>
            public long IDEFactura { get; set; }
            /// <summary>
            /// This property is not nullable, so ConversorValores reads a NULL issue date as
            /// DateTime.MinValue. The fallback to now in Importar therefore applies only when the
            /// row is missing.
            /// </summary>
            public DateTime FEIDDocFchEmis { get; set; }
            public string FEIDDocSerie { get; set; }
            public long? FEIDDocNro { get; set; }
        }
    }
}
