using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MileLio.Common.BL;
using MileLio.Common.BL.Model.Licenciamiento;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Entities.Archivos;
using MileLio.Stubs.AlmacenamientoArchivos;
using MileLio.Stubs.LicenciasApi;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The popups and tools: licence handling, cash balance, order cancelling by product, gift
    /// cards, suspended invoices, messages, label data, attached files and outlet codes.
    /// </summary>
    public class MiscTests
    {
        [Fact]
        public async Task El_cliente_de_licencias_trae_la_respuesta_del_servidor_y_sin_direccion_falla()
        {
            var anterior = LicenceApiClient.UrlBase;
            try
            {
                LicenceApiClient.UrlBase = null;
                // With no base address the call must fail with BusinessException instead of
                // returning a response object.
                await Assert.ThrowsAsync<BusinessException>(() => LicenceApiClient.ValidateLicenceAsync(new LicenceValidationRequest()));
                using (var servidor = new ServidorLicenciasApi(ServidorLicenciasApi.PuertoLibre()))
                {
                    LicenceApiClient.UrlBase = servidor.Direccion;
                    var validacion = await LicenceApiClient.ValidateLicenceAsync(new LicenceValidationRequest { DeviceId = "UUID-1", ProductType = "Manager", RUT_CUIT = "210000000012" });
                    Assert.Equal((false, "Licencia rechazada por el servidor de licencias.", false), (validacion.Success, validacion.Message, validacion.Data.IsValid));
                }
            }
            finally
            {
                LicenceApiClient.UrlBase = anterior;
            }
        }

        [Fact]
        public void El_saldo_de_caja_parte_del_ultimo_arqueo_y_suma_los_movimientos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var caja = db.Guardar(new Caja { Nombre = "Caja 1", IDSucursal = d.Centro.ID, Sucursal = d.Centro });
                var efectivo = db.Guardar(new TipoMedioPago { Nombre = "Efectivo" });
                // The count is placed at 20:00 yesterday, so it is the latest count before today
                // and its date must come back as the start of the period.
                var ayer = DateTime.Today.AddDays(-1).AddHours(20);
                // Dates go in as "yyyy-MM-dd HH:mm:ss" text so that the stored value compares with
                // the DateTime the facade returns.
                d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha, tTipoArqueo) VALUES (@c, @f, 1)", new { c = caja.ID, f = ayer.ToString("yyyy-MM-dd HH:mm:ss") });
                // The subselect max(IDArqueoCaja) ties the 500 cash value to the count inserted
                // just above.
                d.Sql(@"INSERT INTO ArqueoValorCaja (IDArqueoCaja, IDMoneda, IDTipoMedioPago, MontoReal) VALUES ((SELECT max(IDArqueoCaja) FROM ArqueoCaja), @m, @t, 500)", new { m = d.Moneda.ID, t = efectivo.ID });
                // Three movements are inserted: -200 and +50 today in local currency, and 7 in
                // currency 999, which is not a stored currency and must not show in the filtered
                // list.
                d.Sql(@"INSERT INTO MovimientoCaja (IDCaja, Fecha, Descripcion, IDMoneda, IDTipoMedioPago, Monto) VALUES
                    (@c, @f1, 'Retiro', @m, @t, -200), (@c, @f2, 'Depósito', @m, @t, 50), (@c, @f1, 'Otra moneda', 999, @t, 7)",
                    new { c = caja.ID, f1 = DateTime.Today.AddHours(10).ToString("yyyy-MM-dd HH:mm:ss"), f2 = DateTime.Today.AddHours(11).ToString("yyyy-MM-dd HH:mm:ss"), m = d.Moneda.ID, t = efectivo.ID });

                // The starting balance for today is the last count before that day: 500 on
                // yesterday's date.
                var saldo = d.Facade.GetSaldoInicialCaja(DateTime.Today, efectivo.GetEntityID(), d.Moneda.GetEntityID(), caja);
                Assert.Equal((500m, ayer), (saldo.Item1, saldo.Item2));
                // Movements are listed from the count's date up to tomorrow, narrowed by payment
                // type, currency, branch and till.
                var movimientos = d.Facade.GetMovimientosCajaByFilter(saldo.Item2, DateTime.Today.AddDays(1), null, efectivo.GetEntityID(), d.Moneda.GetEntityID(), d.Centro.GetEntityID(), caja.GetEntityID());
                // Retiro at 10:00 comes before Depósito at 11:00, and the currency-999 row is left
                // out.
                Assert.Equal(new[] { "Retiro", "Depósito" }, movimientos.Select(x => x.Descripcion));
                // Starting 500, minus 200, plus 50, gives a closing balance of 350.
                Assert.Equal(350m, saldo.Item1 + movimientos.Sum(x => x.MontoConSignoMonedaLocal));
                // No count exists before five days ago, so the balance is 0 and the requested date
                // itself comes back as the start.
                Assert.Equal((0m, DateTime.Today.AddDays(-5)), d.Facade.GetSaldoInicialCaja(DateTime.Today.AddDays(-5), efectivo.GetEntityID(), d.Moneda.GetEntityID(), caja).ToValueTuple());
            }
        }

        [Fact]
        public void El_saldo_de_caja_sin_moneda_pasa_cada_moneda_a_la_local_con_su_cotizacion()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var dolar = db.Guardar(new Moneda { Codigo = "USD", Simbolo = "U$S" });
                var caja = db.Guardar(new Caja { Nombre = "Caja 1", IDSucursal = d.Centro.ID, Sucursal = d.Centro });
                // The USD rate of 40 is dated two days ago, so it is the rate in force for today's
                // conversion.
                d.Sql("INSERT INTO CotizacionInterbancaria (IDMoneda, Fecha, Cotizacion) VALUES (@m, @f, 40)", new { m = dolar.ID, f = DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss") });
                // A count at today minus 4 hours, which is 20:00 yesterday.
                d.Sql("INSERT INTO ArqueoCaja (IDCaja, Fecha, tTipoArqueo) VALUES (@c, @f, 1)", new { c = caja.ID, f = DateTime.Today.AddHours(-4).ToString("yyyy-MM-dd HH:mm:ss") });
                // The count holds 1000 in local currency and 50 USD; an invoice tied to that count
                // then takes a payment of 10 USD at 10:00.
                d.Sql(@"INSERT INTO ArqueoValorCaja (IDArqueoCaja, IDMoneda, MontoReal) VALUES ((SELECT max(IDArqueoCaja) FROM ArqueoCaja), @uyu, 1000), ((SELECT max(IDArqueoCaja) FROM ArqueoCaja), @usd, 50);
                    INSERT INTO Factura (IDArqueoCaja, Fecha) VALUES ((SELECT max(IDArqueoCaja) FROM ArqueoCaja), @f);
                    INSERT INTO FacturaMedioPago (IDFactura, IDMoneda, Importe) VALUES ((SELECT max(IDFactura) FROM Factura), @usd, 10)",
                    new { uyu = d.Moneda.ID, usd = dolar.ID, f = DateTime.Today.AddHours(10).ToString("yyyy-MM-dd HH:mm:ss") });

                // With payment type and currency both null, every currency is converted to local:
                // 1000 + 50 × 40 = 3000.
                var saldo = d.Facade.GetSaldoInicialCaja(DateTime.Today, null, null, caja);
                Assert.Equal(3000m, saldo.Item1);
                // The invoice payment appears as a single movement worth 10 × 40 = 400 in local
                // currency.
                Assert.Equal(400m, d.Facade.GetMovimientosCajaByFilter(saldo.Item2, null, null, null, null, null, caja.GetEntityID()).Single().MontoConSignoMonedaLocal);
            }
        }

        [Fact]
        public void Cancelar_un_producto_deja_sus_lineas_pendientes_en_lo_servido_segun_el_tipo_de_pedido()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cliente = new ClienteFinalRetail { Nombre = "Ana" };
                d.Facade.SaveClienteFinalRetail(cliente);
                // The first order runs between branches (Centro to Norte) and has 10 units asked,
                // of which 4 are served.
                d.Sql("INSERT INTO Pedido (IDEmpresa, IDSucursalOrigen, IDSucursalDestino) VALUES (@e, @c, @n)", new { e = d.Empresa.ID, c = d.Centro.ID, n = d.Norte.ID });
                d.Sql("INSERT INTO PedidoSKU (IDPedido, IDSKUEmpresa, Cantidad, CantidadServida) VALUES ((SELECT max(IDPedido) FROM Pedido), @s, 10, 4)", new { s = d.Remera.ID });
                // The second order belongs to a retail customer and has 3 units asked, none
                // served.
                d.Sql("INSERT INTO Pedido (IDEmpresa, IDCliente) VALUES (@e, @cl)", new { e = d.Empresa.ID, cl = cliente.ID });
                d.Sql("INSERT INTO PedidoSKU (IDPedido, IDSKUEmpresa, Cantidad) VALUES ((SELECT max(IDPedido) FROM Pedido), @s, 3)", new { s = d.Remera.ID });

                // With both flags false the call is refused with BusinessException.
                Assert.Throws<BusinessException>(() => d.Facade.CancelarPedidosProducto("REM", false, false));
                // The product code matches without regard to case. With the first flag set, the
                // one inter-branch order is cancelled.
                Assert.Equal(1, d.Facade.CancelarPedidosProducto("rem", true, false));
                var filas = d.Facade.ExecuteSelectSQL("SELECT Cantidad, CantidadCancelada FROM PedidoSKU ORDER BY IDPedidoSKU", null).Rows;
                // Only the pending part is cancelled, so the first line drops to its 4 served
                // units with 6 cancelled; the customer's line keeps its 3.
                Assert.Equal((4.0, 6.0, 3.0), ((double)filas[0][0], (double)filas[0][1], (double)filas[1][0]));
                // With the second flag also set the call cancels one order again.
                Assert.Equal(1, d.Facade.CancelarPedidosProducto("REM", true, true));
                // An unknown product code is an error, not a count of zero.
                Assert.Throws<BusinessException>(() => d.Facade.CancelarPedidosProducto("NOEXISTE", true, true));
                // Lookup by code trims spaces and ignores case.
                Assert.Equal("REM", d.Facade.GetProductoEmpresaByCodigo(" rem ").Producto.CodigoInterno);
            }
        }

        [Fact]
        public void Una_gift_card_se_consulta_por_referencia_y_la_de_otra_empresa_solo_da_su_estado()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var vence = DateTime.Today.AddMonths(6);
                // GC-1 belongs to the test company, has state 2 and expires in six months. GC-2
                // belongs to company 999, has state 1 and no expiry.
                d.Sql("INSERT INTO Vale (Referencia, IDEmpresa, Estado, FechaVencimiento) VALUES ('GC-1', @e, 2, @v), ('GC-2', 999, 1, NULL)",
                    new { e = d.Empresa.ID, v = vence.ToString("yyyy-MM-dd HH:mm:ss") });

                // The reference matches without regard to case.
                var propia = d.Facade.SearchVale("gc-1");
                // State 2 reads back as Utilizado, and the expiry date survives the round trip.
                Assert.Equal((EstadoVale.Utilizado, vence), (propia.Vale.Estado, propia.Vale.FechaVencimiento.Value));
                var ajena = d.Facade.SearchVale("GC-2");
                // A card of another company returns no Vale, only its state; state 1 reads as
                // Cancelado.
                Assert.Null(ajena.Vale);
                Assert.Equal(EstadoVale.Cancelado, ajena.EstadoVale);
                // An unknown reference gives a null result rather than an exception.
                Assert.Null(d.Facade.SearchVale("GC-3"));
            }
        }

        [Fact]
        public void Una_factura_suspendida_cambia_de_sucursal_y_pos_de_esa_sucursal()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var posNorte = db.Guardar(new POS { Sucursal = d.Norte, Numero = 2 });
                var posCentro = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                // Invoice 1 is suspended and invoice 2 is not, both at Centro. The IDs 1 and 2
                // used below depend on the Factura table starting empty.
                d.Sql("INSERT INTO Factura (IDSucursal, Suspendida) VALUES (@s, 1), (@s, 0)", new { s = d.Centro.ID });
                var suspendida = new EntityID<Factura>(1);

                // Centro's POS cannot be set together with branch Norte; the POS has to belong to
                // the target branch.
                Assert.Throws<BusinessException>(() => d.Facade.AsignarSucursalPOSFactura(suspendida, d.Norte.GetEntityID(), posCentro.GetEntityID(), "x"));
                d.Facade.AsignarSucursalPOSFactura(suspendida, d.Norte.GetEntityID(), posNorte.GetEntityID(), "Retira en Norte");
                var fila = d.Facade.ExecuteSelectSQL("SELECT IDSucursal, IDPOS, Observaciones FROM Factura WHERE IDFactura = 1", null).Rows[0];
                // Branch, POS and remarks are all written on the invoice row.
                Assert.Equal((d.Norte.ID, posNorte.ID, "Retira en Norte"), ((long)fila[0], (long)fila[1], (string)fila[2]));
                // Passing a null POS clears IDPOS, leaving DBNull in the column.
                d.Facade.AsignarSucursalPOSFactura(suspendida, d.Centro.GetEntityID(), null, "Retira en Centro");
                Assert.Equal(DBNull.Value, d.Facade.ExecuteSelectSQL("SELECT IDPOS FROM Factura WHERE IDFactura = 1", null).Rows[0][0]);
                // Invoice 2 is not suspended, so it cannot be moved.
                Assert.Throws<BusinessException>(() => d.Facade.AsignarSucursalPOSFactura(new EntityID<Factura>(2), null, null, "x"));
                // A missing invoice raises EntityNotFoundException, a different error from the
                // not-suspended case.
                Assert.Throws<EntityNotFoundException>(() => d.Facade.AsignarSucursalPOSFactura(new EntityID<Factura>(9), null, null, "x"));
            }
        }

        [Fact]
        public void Un_mensaje_necesita_texto_y_el_destinatario_de_su_tipo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // The arguments after title and text are company, branch, target branch, user,
                // area and date.
                var id = d.Facade.CreateNotificacionMensaje(TipoDestinatarioMensaje.Usuario, "Inventario", "Contar el depósito", d.Empresa.ID, d.Centro.ID, d.Norte.ID, d.Usuario.ID, null, DateTime.Today);
                var fila = d.Facade.ExecuteSelectSQL($"SELECT IDUsuarioDestino, IDSucursalDestino, IDUsuario FROM NotificacionMensaje WHERE IDNotificacionMensaje = {id}", null).Rows[0];
                // For a message of type Usuario the target branch is stored as null even though
                // Norte was passed; both user columns hold the test user.
                Assert.Equal((d.Usuario.ID, DBNull.Value, d.Usuario.ID), ((long)fila[0], fila[1], (long)fila[2]));

                // A message of type Area without an area is refused.
                Assert.Throws<BusinessException>(() => d.Facade.CreateNotificacionMensaje(TipoDestinatarioMensaje.Area, "T", "M", d.Empresa.ID, d.Centro.ID, null, null, null, null));
                // A text of only whitespace counts as empty and is refused.
                Assert.Throws<BusinessException>(() => d.Facade.CreateNotificacionMensaje(TipoDestinatarioMensaje.Empresa, "T", " ", d.Empresa.ID, d.Centro.ID, null, null, null, null));
                // A date before today is refused.
                Assert.Throws<BusinessException>(() => d.Facade.CreateNotificacionMensaje(TipoDestinatarioMensaje.Empresa, "T", "M", d.Empresa.ID, d.Centro.ID, null, null, null, DateTime.Today.AddDays(-1)));
            }
        }

        [Fact]
        public void Un_mensaje_a_un_area_guarda_la_sucursal_elegida()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var area = db.Guardar(new Area { Codigo = "DEP", Nombre = "Depósito" });
                var id = d.Facade.CreateNotificacionMensaje(TipoDestinatarioMensaje.Area, "Inventario", "Contar", d.Empresa.ID, d.Centro.ID, d.Norte.ID, null, area.ID, null);

                var fila = d.Facade.ExecuteSelectSQL($"SELECT IDArea, IDSucursalDestino FROM NotificacionMensaje WHERE IDNotificacionMensaje = {id}", null).Rows[0];
                // For a message of type Area both the area and the chosen target branch are kept.
                Assert.Equal((area.ID, d.Norte.ID), ((long)fila[0], (long)fila[1]));
            }
        }

        [Fact]
        public void Las_etiquetas_reciben_los_talles_y_variantes_de_su_producto()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var s = db.Guardar(new Talle { Nombre = "S" });
                var m = db.Guardar(new Talle { Nombre = "M" });
                // Remera's own SKU gets size M and the variant name Roja.
                d.Sql("UPDATE SKU SET IDTalle = @t, Nombre = 'Roja' WHERE IDSKU = @id", new { t = m.ID, id = d.Remera.IDSKU });
                // Azul is a second active SKU of the same product, with size S.
                db.Guardar(new SKUEmpresa { SKU = new SKU { Nombre = "Azul", Producto = d.Remera.SKU.Producto, Talle = s }, ProductoEmpresa = d.Remera.ProductoEmpresa });
                // Verde has size S but is inactive, so it must not appear among the variants.
                db.Guardar(new SKUEmpresa { SKU = new SKU { Nombre = "Verde", Producto = d.Remera.SKU.Producto, Talle = s }, ProductoEmpresa = d.Remera.ProductoEmpresa, EstadoSKU = EstadoSKU.Inactivo });
                var filas = new List<SKUEmpresaSelectionData> { new SKUEmpresaSelectionData { ID = d.Remera.ID }, new SKUEmpresaSelectionData { ID = d.Pantalon.ID } };

                d.Facade.LoadTallesDisponiblesToSKUs(filas);
                d.Facade.LoadVariantesDisponiblesToSKUs(filas);
                // Sizes are joined with spaces and variants with " / ". S comes before M, which is
                // not alphabetical; S was saved first.
                Assert.Equal(("S M", "Azul / Roja"), (filas[0].TallesDisponibles, filas[0].VariantesDisponibles));
                // A product whose SKUs have no size gets an empty string, not null.
                Assert.Equal("", filas[1].TallesDisponibles);
            }
        }

        [Fact]
        public async Task Los_archivos_de_un_documento_se_suben_listan_bajan_y_borran_del_almacenamiento()
        {
            var anterior = ArchivosCommonMgr.UrlAlmacenamiento;
            try
            {
                ArchivosCommonMgr.UrlAlmacenamiento = null;
                // Without a storage address the manager reports that it is not initialized.
                Assert.False(new ArchivosCommonMgr("contenedor").Initialized);
                using (var db = new BaseDeDatosTemporal())
                using (var almacen = new ServidorAlmacenamientoArchivos(ServidorAlmacenamientoArchivos.PuertoLibre()))
                {
                    var d = new StockDatos(db);
                    // Entity type 3 must exist under the name ClienteFinalRetail so that id 3
                    // resolves to that entity's folder.
                    d.Sql("INSERT INTO TipoEntidad (IDTipoEntidad, Nombre) VALUES (3, 'ClienteFinalRetail')");
                    ArchivosCommonMgr.UrlAlmacenamiento = almacen.Direccion;
                    var mgr = new ArchivosCommonMgr("ipointblobcontainer") { Facade = d.Facade };
                    Assert.True(mgr.TestAzureConnection());

                    var fecha = new DateTime(2024, 3, 1, 9, 0, 0);
                    // The ticks string passed here and to StorePendingFileStream is the key that
                    // ties the file's metadata to its content stream.
                    mgr.StoreFileInMemory("ClienteFinalRetail\\0\\1a.txt", "a.txt", "contrato", fecha, fecha.Ticks.ToString());
                    mgr.StoreFileEntityInMemory(3);
                    mgr.StorePendingFileStream(new MemoryStream(Encoding.UTF8.GetBytes("hola")), fecha.Ticks.ToString());
                    // The calls above only stage the file in memory. InsertNewDocID(42) binds it
                    // to document 42; afterwards it can be listed and downloaded and FilesToAdd is
                    // empty.
                    mgr.InsertNewDocID(42);

                    // Files are looked up by entity type 3 and document 42.
                    var archivo = mgr.ObtenerArchivosDeDocumento(3, 42, 1).Single();
                    Assert.Equal(("a.txt", "contrato"), (archivo.Nombre, archivo.Descripcion));
                    var seleccion = new ArchivoSelectionData(archivo.IDArchivo, archivo.UsrCreacion, archivo.Nombre, archivo.Descripcion, archivo.FechaCreacion);
                    // The download returns a stream holding the uploaded "hola" bytes.
                    using (var lector = new StreamReader(await mgr.DownloadFromAzure(42, 3, seleccion)))
                        Assert.Equal("hola", lector.ReadToEnd());
                    Assert.Empty(mgr.FilesToAdd);

                    mgr.DeleteFromAzure(42, 3, seleccion);
                    // The blob is removed from storage, and then the database row is marked
                    // deleted.
                    mgr.DeleteFromDB(42, 3, seleccion);
                    Assert.Equal(0, almacen.Cantidad);
                    // The row is still listed after deletion, flagged Borrado rather than removed.
                    Assert.True(mgr.ObtenerArchivosDeDocumento(3, 42, 1).Single().Borrado);
                    // Deleting with a document number that does not own the file (41) is refused.
                    Assert.Throws<BusinessException>(() => mgr.DeleteFromAzure(41, 3, seleccion));
                }
            }
            finally
            {
                ArchivosCommonMgr.UrlAlmacenamiento = anterior;
            }
        }

        [Fact]
        public void Los_archivos_de_un_remito_y_de_un_cliente_con_el_mismo_numero_no_se_mezclan()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var mgr = new ArchivosCommonMgr("ipointblobcontainer") { Facade = d.Facade };
                var fecha = new DateTime(2024, 3, 1, 9, 0, 0);
                // Both files share document number 7 but sit under different containers, Remito
                // and ClienteFinalRetail.
                mgr.AddToDB(7, FileContainers.Remito, fecha, "remito.pdf", null, fecha.Ticks, "Remito\\7\\1remito.pdf");
                mgr.AddToDB(7, FileContainers.ClienteFinalRetail, fecha, "cedula.pdf", null, fecha.Ticks, "ClienteFinalRetail\\7\\1cedula.pdf");

                Assert.Equal(("Remito", "ClienteFinalRetail"), (mgr.ObtenerNombreEntidad(FileContainers.Remito), mgr.ObtenerNombreEntidad(FileContainers.ClienteFinalRetail)));
                Assert.Equal("remito.pdf", mgr.ObtenerArchivosDeDocumento(FileContainers.Remito, 7, 1).Single().Nombre);
                var delCliente = mgr.ObtenerArchivosDeDocumento(FileContainers.ClienteFinalRetail, 7, 1).Single();
                // The customer's file ID is passed under the Remito container, so the delete must
                // not reach the customer's row.
                mgr.DeleteFromDB(7, FileContainers.Remito, new ArchivoSelectionData(delCliente.IDArchivo, delCliente.UsrCreacion, delCliente.Nombre, delCliente.Descripcion, delCliente.FechaCreacion));
                // The customer's file is untouched.
                Assert.False(mgr.ObtenerArchivosDeDocumento(FileContainers.ClienteFinalRetail, 7, 1).Single().Borrado);
            }
        }

        [Fact]
        public void Los_bancos_borrados_se_piden_aparte()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.Sql("INSERT INTO Banco (Nombre, Borrado) VALUES ('Ruta', 0), ('Antiguo', 1)");
                // By default only rows not marked Borrado are listed.
                Assert.Equal("Ruta", d.Facade.GetBancos(false).Single().Nombre);
                // Passing true includes the deleted bank as well.
                Assert.Equal(2, d.Facade.GetBancos(true).Count);
            }
        }

        [Fact]
        public void El_codigo_outlet_da_el_precio_y_la_moneda_del_articulo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // USD is added so that it is a known currency for the outlet code.
                db.Guardar(new Moneda { Codigo = "USD", Simbolo = "U$S" });
                // A currency code followed by the amount gives the price and currency, here 1490
                // UYU.
                Assert.Equal(Tuple.Create(1490m, "UYU"), d.Facade.DesencodedCodigoOutlet("UYU1490", "7790001"));
                // Outer spaces, a space after the code, lowercase and a decimal comma are all
                // accepted: " usd 59,90 " gives 59.9 USD.
                Assert.Equal(Tuple.Create(59.9m, "USD"), d.Facade.DesencodedCodigoOutlet(" usd 59,90 ", "7790002"));
                // The same price code with barcode 0000000 returns null.
                Assert.Null(d.Facade.DesencodedCodigoOutlet("UYU1490", "0000000"));
                // EUR is not a stored currency, so the result is null.
                Assert.Null(d.Facade.DesencodedCodigoOutlet("EUR1490", "7790001"));
                // A price of zero returns null.
                Assert.Null(d.Facade.DesencodedCodigoOutlet("UYU0", "7790001"));
                // A negative price returns null.
                Assert.Null(d.Facade.DesencodedCodigoOutlet("UYU-5", "7790001"));
            }
        }
    }
}
