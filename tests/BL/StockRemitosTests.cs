/*
 * Walks delivery notes through their life against a throwaway database that each test opens and
 * disposes in its own using block, and asserts the states, stock quantities and printed output
 * after each step. StockDatos supplies the branches, depots, articles and facade, and its Stock
 * helper reads on-hand quantities. Articulos turns a note's lines into the per-line list that
 * delivery and difference resolution take. Imprimir maps a POS printer to a file path so the
 * printed note can be read back. Tests that print remove the file once they have checked its text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MileLio.Common.BL.Model;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The delivery note screen (RemitoEdit): a note goes from pending to confirmed, delivered,
    /// printed, sent and received, and the stock follows it; the rules each step rests on.
    /// </summary>
    public class StockRemitosTests
    {
        /// <summary>
        /// Wraps each line of the note in an ArticuloRemito placed at the given depot's default
        /// location. The list being filled is passed to each constructor. Which depot is passed
        /// matters: delivering with the destination depot's locations is refused in
        /// Cada_paso_parte_del_estado_anterior.
        /// </summary>
        private static List<ArticuloRemito> Articulos(Remito remito, Deposito deposito)
        {
            var articulos = new List<ArticuloRemito>();
            foreach (var l in remito.Lineas)
                articulos.Add(new ArticuloRemito(l, articulos) { Ubicacion = deposito.UbicacionDefault });
            return articulos;
        }

        /// <summary>
        /// Creates POS 1 in the central branch and adds a printer mapping row with IDTipoDocumento
        /// 0 whose system printer name is the given path. PrintRemito then writes to that path, and
        /// the caller reads the file and deletes it.
        /// </summary>
        private static void Imprimir(StockDatos d, Remito remito, string impresora)
        {
            var pos = d.Db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
            d.Sql("INSERT INTO MapeoImpresoraLocal (IDPOS, IDTipoDocumento, NombreImpresoraSistema) VALUES (@pos, 0, @impresora)", new { pos = pos.ID, impresora });
            d.Facade.PrintRemito(remito.ID, pos.ID, null, false);
        }

        /// <summary>
        /// Happy path with 10 Remeras in stock and a note for 4 of them, checking stock after each
        /// step.
        /// </summary>
        [Fact]
        public void Un_remito_confirmado_entregado_enviado_y_recepcionado_mueve_el_stock()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                var remito = d.CrearRemito(Tuple.Create(d.Remera, 4.0));
                Assert.Equal(EstadoRemito.PENDIENTE, remito.EstadoRemito);
                // Before confirmation nothing leaves the origin depot yet, but the 4 units already
                // show as reserved there.
                Assert.Equal(4, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepCentro.ID, true).CantReservada);

                d.Facade.ConfirmarRemito(remito, false);
                Assert.Equal(EstadoRemito.CONFIRMADO, remito.EstadoRemito);
                // Confirming takes the units out of the origin, 10 - 4 = 6, and shows the same 4
                // in transit toward the destination depot.
                Assert.Equal(6, d.Stock(d.DepCentro, d.Remera));
                Assert.Equal(4, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepNorte.ID, true).CantEnTransitoRecibir);

                d.Facade.EntregarRemito(remito.GetEntityID(), Articulos(remito, d.DepCentro), null);
                // A unique temp path acts as the printer name, so parallel or repeated runs never
                // share an output file.
                var impresora = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".epl");
                Imprimir(d, remito, impresora);
                // The printed output carries the Remera's barcode, the same code that
                // Las_unidades_pendientes_del_cliente_son_las_de_sus_pedidos_abiertos reads back
                // from the article.
                Assert.Contains("7790001", File.ReadAllText(impresora));
                File.Delete(impresora);
                // With false as the last argument this send succeeds after delivery, while in
                // Cada_paso_parte_del_estado_anterior the same call is refused right after
                // delivery.
                d.Facade.EnviarRemitos(new List<EntityID<Remito>> { remito.GetEntityID() }, null, false);
                var pendientes = d.Facade.GetSKUsPendientesRecibir(null, d.Norte.ID, null, true);
                Assert.Equal(4, pendientes.Single().Cantidad);

                // Receiving works on a freshly loaded note. Setting the received quantity equal to
                // the 4 sent leaves no differences, so the note can reach TRANSFERIDO.
                var recibir = d.Facade.GetRemitoForEdit(remito.GetEntityID());
                recibir.Lineas.Single().CantidadRecibida = 4;
                d.Facade.RecepcionarRemito(recibir, d.DepNorte.UbicacionDefault.GetEntityID(), null);

                Assert.Equal(EstadoRemito.TRANSFERIDO, d.Facade.GetRemitosByFilter(remito.GetEntityID()).Single().EstadoRemito);
                Assert.Equal(4, d.Stock(d.DepNorte, d.Remera));
                // Receiving credits the destination depot only; the origin stays at the 6 left by
                // confirmation, and nothing remains pending at the destination branch.
                Assert.Equal(6, d.Stock(d.DepCentro, d.Remera));
                Assert.Empty(d.Facade.GetSKUsPendientesRecibir(null, d.Norte.ID, null, true));
            }
        }

        /// <summary>
        /// Only the units checked in the control column at delivery count as delivered: 5 Remeras
        /// and 3 Pantalones are requested, but only the second line is controlled.
        /// </summary>
        [Fact]
        public void Entregado_lo_controlado_el_transito_y_el_remito_impreso_cuentan_las_unidades_entregadas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                d.PonerStock(d.DepCentro, d.Pantalon, 10);
                var remito = d.CrearRemito(Tuple.Create(d.Remera, 5.0), Tuple.Create(d.Pantalon, 3.0));
                d.Facade.ConfirmarRemito(remito, false);
                var articulos = Articulos(remito, d.DepCentro);
                // Index 1 is the Pantalon line, because Articulos keeps the order of the note's
                // lines. The Remera line keeps no control value.
                articulos[1].Control = 3;
                d.Facade.EntregarRemito(remito.GetEntityID(), articulos, null);

                // The uncontrolled Remera line sends nothing in transit, so the only SKU pending
                // to receive is the Pantalon.
                Assert.Equal(0, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepNorte.ID, true).CantEnTransitoRecibir);
                Assert.Equal(d.Pantalon.ID, d.Facade.GetSKUsPendientesRecibir(null, d.Norte.ID, null, false).Single().ID);
                var impresora = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".epl");
                Imprimir(d, remito, impresora);
                // The printout totals the 3 controlled units, not the 8 requested.
                Assert.Contains("Unidades: 3", File.ReadAllText(impresora));
                File.Delete(impresora);
            }
        }

        /// <summary>
        /// Loading a note for editing also loads the origin and destination branches with their
        /// depots.
        /// </summary>
        [Fact]
        public void El_remito_a_editar_trae_los_depositos_de_sus_sucursales()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // Marks DepNorte as the sales depot of the Norte branch, so the reverse link from
                // the depot to that branch has something to load.
                d.Sql("UPDATE Sucursal SET IDDepositoVentas = @d WHERE IDSucursal = @s", new { d = d.DepNorte.ID, s = d.Norte.ID });
                var remito = d.Facade.GetRemitoForEdit(d.CrearRemito(Tuple.Create(d.Remera, 1.0)).GetEntityID());

                // The origin branch holds exactly one depot, the central one.
                Assert.Equal(d.DepCentro.ID, remito.DepositoOrigen.Sucursal.Depositos.Single().ID);
                Assert.Equal(d.Norte.ID, remito.DepositoDestino.Sucursal.Depositos.Single().SucursalesDepositoVentas.Single().ID);
            }
        }

        /// <summary>
        /// Each step is accepted only from the state the previous step leaves. Every refused call
        /// throws BusinessException and leaves stock as it was.
        /// </summary>
        [Fact]
        public void Cada_paso_parte_del_estado_anterior()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                var remito = d.CrearRemito(Tuple.Create(d.Remera, 2.0));
                var envio = new List<EntityID<Remito>> { remito.GetEntityID() };

                // Delivering a pending note, before confirmation, is refused.
                Assert.Throws<BusinessException>(() => d.Facade.EntregarRemito(remito.GetEntityID(), Articulos(remito, d.DepCentro), null));
                d.Facade.ConfirmarRemito(remito, false);
                // A second confirmation of the same note is refused.
                Assert.Throws<BusinessException>(() => d.Facade.ConfirmarRemito(remito, false));
                Assert.Throws<BusinessException>(() => d.Facade.EnviarRemitos(envio, null, false));
                // Delivery is refused when the articles sit in the destination depot's locations
                // instead of the origin's.
                Assert.Throws<BusinessException>(() => d.Facade.EntregarRemito(remito.GetEntityID(), Articulos(remito, d.DepNorte), null));
                d.Facade.EntregarRemito(remito.GetEntityID(), Articulos(remito, d.DepCentro), null);
                // After delivery, sending with false as the last argument is refused, while the
                // call with true two lines below is accepted.
                Assert.Throws<BusinessException>(() => d.Facade.EnviarRemitos(envio, null, false));
                // Receiving before the note has been sent is refused.
                Assert.Throws<BusinessException>(() => d.Facade.RecepcionarRemito(remito, d.DepNorte.UbicacionDefault.GetEntityID(), null));
                d.Facade.EnviarRemitos(envio, null, true);
                // Receiving into a location of the origin depot is refused.
                Assert.Throws<BusinessException>(() => d.Facade.RecepcionarRemito(remito, d.DepCentro.UbicacionDefault.GetEntityID(), null));
                remito.Lineas.Single().CantidadRecibida = 0;
                // A received quantity of zero is refused.
                Assert.Throws<BusinessException>(() => d.Facade.RecepcionarRemito(remito, d.DepNorte.UbicacionDefault.GetEntityID(), null));
                remito.Lineas.Single().CantidadEnviar = 1;
                // Once the note is sent, changing the quantity to send and saving is refused.
                Assert.Throws<BusinessException>(() => d.Facade.SaveRemito(remito));
                // Only the one confirmation moved stock: 10 - 2 = 8, whatever the refused calls
                // tried.
                Assert.Equal(8, d.Stock(d.DepCentro, d.Remera));
            }
        }

        /// <summary>
        /// With 3 in stock and two notes of 2 each, confirmation past the available stock needs one
        /// of three overrides: the confirm flag, an authorization that names its user, or the
        /// branch parameter.
        /// </summary>
        [Fact]
        public void Sin_stock_solo_se_confirma_con_parametro_permiso_o_autorizacion()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 3);
                var otro = d.CrearRemito(Tuple.Create(d.Remera, 2.0));
                var remito = d.CrearRemito(Tuple.Create(d.Remera, 2.0));

                // Without the flag this confirmation is refused; passing true lets it through and
                // leaves 3 - 2 = 1.
                Assert.Throws<BusinessException>(() => d.Facade.ConfirmarRemito(remito, false));
                d.Facade.ConfirmarRemito(remito, true);

                // An authorization without the user who authorizes it is rejected when saved.
                Assert.Throws<BusinessException>(() => d.Facade.SaveAutorizacion(new Autorizacion { Entidad = "Remito", IDEntidad = otro.ID }));
                d.Facade.SaveAutorizacion(new Autorizacion { Entidad = "Remito", IDEntidad = otro.ID, UsuarioAutorizaAccion = d.Usuario });
                // With the saved authorization the second note confirms without the flag, taking
                // stock to 1 - 2 = -1.
                d.Facade.ConfirmarRemito(otro, false);
                Assert.Equal(-1, d.Stock(d.DepCentro, d.Remera));

                var tercero = d.CrearRemito(Tuple.Create(d.Remera, 1.0));
                // Setting PERMITIR_REMITIR_CON_STOCK_NEGATIVO to "1" on the origin branch lets a
                // third note confirm without flag or authorization: -1 - 1 = -2.
                d.Facade.SetValorParametro(d.Centro, ParametrosCodes.PERMITIR_REMITIR_CON_STOCK_NEGATIVO, "1");
                d.Facade.ConfirmarRemito(tercero, false);
                Assert.Equal(-2, d.Stock(d.DepCentro, d.Remera));
            }
        }

        /// <summary>
        /// 4 Remeras and 2 Pantalones are sent, and 3 of each are counted at the destination: one
        /// Remera short and one Pantalon over.
        /// </summary>
        [Fact]
        public void Las_diferencias_de_recepcion_quedan_en_auditoria_hasta_resolverse()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                d.PonerStock(d.DepCentro, d.Pantalon, 10);
                var remito = d.CrearRemito(Tuple.Create(d.Remera, 4.0), Tuple.Create(d.Pantalon, 2.0));
                d.Facade.ConfirmarRemito(remito, false);
                d.Facade.EntregarRemito(remito.GetEntityID(), Articulos(remito, d.DepCentro), null);
                d.Facade.EnviarRemitos(new List<EntityID<Remito>> { remito.GetEntityID() }, null, true);
                remito.Lineas[0].CantidadRecibida = 3;
                remito.Lineas[1].CantidadRecibida = 3;

                // While NO_ADMITIR_DIF_RECEPCION_REMITO is "1" on the destination branch, a
                // reception with differences is refused. Clearing it to null lets the same
                // reception through.
                d.Facade.SetValorParametro(d.Norte, ParametrosCodes.NO_ADMITIR_DIF_RECEPCION_REMITO, "1");
                Assert.Throws<BusinessException>(() => d.Facade.RecepcionarRemito(remito, d.DepNorte.UbicacionDefault.GetEntityID(), null));
                d.Facade.SetValorParametro(d.Norte, ParametrosCodes.NO_ADMITIR_DIF_RECEPCION_REMITO, null);
                d.Facade.RecepcionarRemito(remito, d.DepNorte.UbicacionDefault.GetEntityID(), null);
                Assert.Equal(EstadoRemito.DIFERENCIAS, remito.EstadoRemito);
                // The reception is kept, the note moves to DIFERENCIAS, and the missing Remera
                // shows as 1 unit in audit at the destination.
                Assert.Equal(1, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepNorte.ID, true).CantEnAuditoria);

                var articulos = Articulos(remito, d.DepCentro);
                // Resolving with no action chosen on the lines is refused, and so is returning
                // both lines.
                Assert.Throws<BusinessException>(() => d.Facade.ResolverDiferenciasRemito(remito, articulos));
                articulos[0].AccionDiferencia = ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion;
                articulos[1].AccionDiferencia = ArticuloRemito.AccionesDiferenciasRemito.GenerarRemitoDevolucion;
                Assert.Throws<BusinessException>(() => d.Facade.ResolverDiferenciasRemito(remito, articulos));
                // Adjusting the Remera and returning the Pantalon is accepted.
                articulos[0].AccionDiferencia = ArticuloRemito.AccionesDiferenciasRemito.AjustarStock;
                d.Facade.ResolverDiferenciasRemito(remito, articulos);

                Assert.Equal(EstadoRemito.RESUELTO, remito.EstadoRemito);
                // The Remera adjustment puts the missing unit back at the origin: 10 - 4 = 6, plus
                // 1 gives 7.
                Assert.Equal(7, d.Stock(d.DepCentro, d.Remera));
                // The return is a new pending note from the destination depot carrying only the
                // surplus Pantalon unit, 3 received - 2 sent = 1.
                var devolucion = d.Facade.GetRemitosByFilter(null, depositoOrigen: d.DepNorte.GetEntityID()).Single();
                Assert.Equal(EstadoRemito.PENDIENTE, devolucion.EstadoRemito);
                Assert.Equal(1, devolucion.Lineas.Single().Cantidad);
                Assert.Equal(d.Pantalon.ID, devolucion.Lineas.Single().IDSKUEmpresa);
            }
        }

        /// <summary>
        /// Splitting a note saves a copy whose line reuses the original line's ID. The save must
        /// still create a new note and new line and leave the original untouched.
        /// </summary>
        [Fact]
        public void Dividir_guarda_la_copia_como_remito_nuevo_y_el_original_conserva_sus_lineas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var original = d.CrearRemito(Tuple.Create(d.Remera, 5.0));
                var linea = original.Lineas.Single();
                var copia = new Remito
                {
                    DepositoOrigen = original.DepositoOrigen, IDDepositoOrigen = original.IDDepositoOrigen, DepositoDestino = original.DepositoDestino,
                    SerieInterna = "TEMP", EstadoRemito = EstadoRemito.PENDIENTE,
                    Lineas = new TrackableCollection<RemitoLinea> { new RemitoLinea { ID = linea.ID, SKUEmpresa = d.Remera, IDSKUEmpresa = d.Remera.ID, CantidadEnviar = 2 } },
                };

                // The copy's SerieInterna "TEMP" and the original's line ID are both set before
                // this save, and the assertions below show it gets its own note ID and its own
                // number.
                d.Facade.SaveRemito(copia);

                Assert.NotEqual(original.ID, copia.ID);
                Assert.Equal(1, copia.NumeroInterno);
                // The original still has its 5 units and the copy has 2, so the shared line ID did
                // not overwrite the original line.
                Assert.Equal(5, d.Facade.GetRemitosByFilter(original.GetEntityID()).Single().Lineas.Single().Cantidad);
                Assert.Equal(2, d.Facade.GetRemitosByFilter(copia.GetEntityID()).Single().Lineas.Single().Cantidad);
                // Both notes reserve at the origin: 5 + 2 = 7.
                Assert.Equal(7, d.Facade.GetConsultaStockSKUEmpresaEnDeposito(d.Remera, d.DepCentro.ID, true).CantReservada);
            }
        }

        /// <summary>
        /// A note with a document type takes its preprinted number when it is printed, not when it
        /// is confirmed. The numerator for that type and POS starts at series A, number 120.
        /// </summary>
        [Fact]
        public void Imprimir_numera_con_el_preimpreso_una_sola_vez_en_la_impresora_del_pos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                d.PonerStock(d.DepCentro, d.Remera, 10);
                var tipo = db.Guardar(new TipoDocumento { Nombre = "Remito", Tipo = TipoDoc.REMITO });
                var pos = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                d.Sql("INSERT INTO NumeradorDocumento (IDTipoDocumento, IDPOS, Serie, ProximoNumero) VALUES (@tipo, @pos, 'A', 120)", new { tipo = tipo.ID, pos = pos.ID });
                var remito = new Remito { DepositoOrigen = d.DepCentro, IDDepositoOrigen = d.DepCentro.ID, TipoDocumento = tipo, Lineas = new TrackableCollection<RemitoLinea>() };
                d.Facade.CreateRemitoLinea(d.Centro, d.Remera, remito, 1, null);
                d.Facade.SaveRemito(remito);
                d.Facade.ConfirmarRemito(remito, false);
                // Confirming has not used up the number: the next one is still A-120.
                Assert.Equal("A-120", d.Facade.GetSiguienteNumeroPreimpreso(tipo.GetEntityID(), pos.GetEntityID()).ToString());

                // Printing fails while no printer is mapped for this document type at this POS.
                Assert.Throws<BusinessException>(() => d.Facade.PrintRemito(remito.ID, pos.ID, null, false));
                var impresora = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".epl");
                d.Sql("INSERT INTO MapeoImpresoraLocal (IDPOS, IDTipoDocumento, NombreImpresoraSistema) VALUES (@pos, @tipo, @impresora)", new { pos = pos.ID, tipo = tipo.ID, impresora });
                // The mapping just added points the note's type at the temp file, so this print
                // succeeds.
                d.Facade.PrintRemito(remito.ID, pos.ID, null, false);

                var impreso = d.Facade.GetRemitoForEdit(remito.GetEntityID());
                Assert.NotNull(impreso.FechaImpresion);
                Assert.Equal("A", impreso.SerieInterna);
                Assert.Equal(120, impreso.NumeroInterno);
                // Printing stamps the date and series A number 120 on the note and moves the
                // numerator on to 121.
                Assert.Equal(121, d.Facade.GetSiguienteNumeroPreimpreso(tipo.GetEntityID(), pos.GetEntityID()).Numero);
                var epl = File.ReadAllText(impresora);
                Assert.Contains("REMITO A-120", epl);
                // The printout contains the series and number, and its last line is P1 followed by
                // a newline.
                Assert.EndsWith("P1\n", epl);
                // A note that has already been printed cannot be printed again, so the number is
                // used only once.
                Assert.Throws<BusinessException>(() => d.Facade.PrintRemito(remito.ID, pos.ID, null, false));
                File.Delete(impresora);
            }
        }

        /// <summary>
        /// A note that has not been saved yet can already show the next preprinted number of its
        /// type at a POS.
        /// </summary>
        [Fact]
        public void Un_remito_nuevo_muestra_el_proximo_numero_preimpreso_de_su_tipo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var tipo = db.Guardar(new TipoDocumento { Nombre = "Remito", Tipo = TipoDoc.REMITO });
                var pos = db.Guardar(new POS { Sucursal = d.Centro, Numero = 1 });
                d.Sql("INSERT INTO NumeradorDocumento (IDTipoDocumento, IDPOS, Serie, ProximoNumero) VALUES (@tipo, @pos, 'A', 120)", new { tipo = tipo.ID, pos = pos.ID });
                var nuevo = new Remito { TipoDocumento = tipo };
                // The type ID comes from the unsaved note's IDTipoDocumento. The result is
                // null-checked, so ToString() is only called on a number that exists.
                Assert.Equal("A-120", d.Facade.GetSiguienteNumeroPreimpreso(new EntityID<TipoDocumento>(nuevo.IDTipoDocumento), pos.GetEntityID())?.ToString());
            }
        }

        /// <summary>
        /// Importing is all or nothing: one bad SKU in any note rejects the whole batch. Rows are
        /// grouped into notes by document number.
        /// </summary>
        [Fact]
        public void Importar_remitos_de_un_archivo_crea_los_remitos_o_ninguno()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // The central depot gets code C1 so the file can name its origin by that code.
                d.Sql("UPDATE Deposito SET Codigo = 'C1' WHERE IDDeposito = @id", new { id = d.DepCentro.ID });
                var tipo = db.Guardar(new TipoDocumento { Nombre = "Remito manual", Tipo = TipoDoc.REMITO, Manual = true });
                var formato = db.Guardar(new DataImportFormat
                {
                    Nombre = "Remitos", DataImportType = DataImportType.REMITOS, Separador = ";", TieneEncabezado = true,
                    Campos = "NumeroDocumento;DepositoOrigen;SucursalDestino;CodigoSKU;Cantidad",
                });
                var archivo = Path.GetTempFileName();
                // A header row, two rows for note R-7 and one for R-8. R-8 names its origin
                // "Central" and leaves the destination empty, and one quantity is written with a
                // decimal comma.
                File.WriteAllLines(archivo, new[] { "nro;dep;destino;codigo;cant", "R-7;C1;Norte;7790001;2", "R-7;C1;Norte;7790002;1,5", "R-8;Central;;7790001;1" });
                try
                {
                    Assert.Single(d.Facade.GetAllDataImportFormats(DataImportType.REMITOS));
                    var remitos = d.Facade.ParseDataFile(archivo, formato, false).Cast<RemitoSelectionData>().ToList();
                    // The three rows group into two notes, with 2 lines and 1 line, and "1,5" is
                    // read as 1.5.
                    Assert.Equal(new[] { 2, 1 }, remitos.Select(x => x.Lineas.Count));
                    Assert.Equal(1.5, remitos[0].Lineas[1].Cantidad);

                    remitos[1].Lineas[0].CodigoSKU = "NO-EXISTE";
                    // An unknown code in the second note makes the import throw, and no note of
                    // the first one is left saved either.
                    Assert.Throws<BusinessException>(() => d.Facade.ImportRemitos(remitos, EstadoRemito.VALIDANDO, tipo.GetEntityID()));
                    Assert.Empty(d.Facade.GetRemitosByFilter(null));

                    remitos[1].Lineas[0].CodigoSKU = "7790001";
                    // Once the code is valid, both notes are created in the VALIDANDO state that
                    // was passed in.
                    d.Facade.ImportRemitos(remitos, EstadoRemito.VALIDANDO, tipo.GetEntityID());
                    var r7 = d.Facade.GetRemitosByFilter(null, numero: 7).Single();
                    Assert.Equal(EstadoRemito.VALIDANDO, r7.EstadoRemito);
                    Assert.Equal("R-7", r7.SerieYNroInterno);
                    // R-7 keeps "R-7" as its series and number and is found by number 7. Its
                    // destination is the Norte branch named in the file.
                    Assert.Equal("Norte", r7.SucursalDestino);
                    // Both imported notes come from the central depot: R-7 names it by code C1 and
                    // R-8 by "Central".
                    Assert.Equal(2, d.Facade.GetRemitosByFilter(null, depositoOrigen: d.DepCentro.GetEntityID(), estado: EstadoRemito.VALIDANDO).Count);
                }
                finally
                {
                    File.Delete(archivo);
                }
            }
        }

        /// <summary>
        /// A client's pending units are the ordered quantities not yet served on its approved
        /// orders. Lines that are fully served do not appear.
        /// </summary>
        [Fact]
        public void Las_unidades_pendientes_del_cliente_son_las_de_sus_pedidos_abiertos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cliente = db.Guardar(new ClienteMayorista { Nombre = "Mayorista" });
                // Order 50 is approved. The Remera line has 6 ordered and 1 served, so 5 are
                // pending; the Pantalon line has 2 of 2 served, so it is left out.
                d.Sql("INSERT INTO Pedido (IDPedido, IDCliente, EstadoPedido) VALUES (50, @c, @estado)", new { c = cliente.ID, estado = (long)EstadoPedido.Aprobado });
                d.Sql("INSERT INTO PedidoSKU (IDPedidoSKU, IDPedido, IDSKUEmpresa, Cantidad, CantidadServida) VALUES (500, 50, @s, 6, 1)", new { s = d.Remera.ID });
                d.Sql("INSERT INTO PedidoSKU (IDPedidoSKU, IDPedido, IDSKUEmpresa, Cantidad, CantidadServida) VALUES (501, 50, @s, 2, 2)", new { s = d.Pantalon.ID });

                var pendiente = d.Facade.GetUnidadesPendienteCliente(cliente).Single();
                Assert.Equal(5, pendiente.CantidadPendiente);
                Assert.Equal("7790001", pendiente.SKUEmpresa.CodigoInterno.CodigoBarras);

                d.PonerStock(d.DepCentro, d.Remera, 10);
                var remito = new Remito { DepositoOrigen = d.DepCentro, IDDepositoOrigen = d.DepCentro.ID, Cliente = cliente, Lineas = new TrackableCollection<RemitoLinea>() };
                var linea = d.Facade.CreateRemitoLinea(d.Centro, pendiente.SKUEmpresa, remito, 3, null);
                // The wrapper is only used to set the line's link to the pending order line and is
                // not kept. The saved note's 3 units then count against that order.
                new ArticuloRemito(linea, null).IDPedidoSKU_UnidadesPendientes = pendiente.ID;
                d.Facade.SaveRemito(remito);
                // Saving the linked note already lowers the pending units from 5 to 5 - 3 = 2, and
                // confirming it does not lower them again.
                Assert.Equal(2, d.Facade.GetUnidadesPendienteCliente(cliente).Single().CantidadPendiente);
                d.Facade.ConfirmarRemito(remito, false);
                Assert.Equal(2, d.Facade.GetUnidadesPendienteCliente(cliente).Single().CantidadPendiente);
                // Asking for pending units without a client throws.
                Assert.Throws<BusinessException>(() => d.Facade.GetUnidadesPendienteCliente(null));
            }
        }
    }
}
