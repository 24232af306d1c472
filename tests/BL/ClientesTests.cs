/*
 * Exercises the facade behind the customer screens against a temporary database: saving and
 * reloading retail and wholesale customers with their addresses, loyalty cards, seller and price
 * list, numbering of wholesale customers and employees, the employee search filters, loyalty
 * points, customer subjects and the social network lookup. Most tests save through a Save method,
 * reload with the matching Get...ByID and compare, so they check the round trip as well as the
 * rules. Validation failures are expected as BusinessException, and unknown IDs as
 * EntityNotFoundException. The social network test starts a local stub service and points the
 * URL_API_REDES_SOCIALES parameter at it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using MileLio.Stubs.RedesSocialesApi;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The customer screens: the retail and wholesale customer edits, the employee picker, the
    /// loyalty screen, the customer subjects and the social network tab; the rules they rest on.
    /// </summary>
    public class ClientesTests
    {
        /// <summary>
        /// Builds an unsaved retail customer with one address and one loyalty card that points back
        /// to it; the document can be changed so that a second customer differs from the first.
        /// </summary>
        private static ClienteFinalRetail NuevoRetail(TarjetaFidelizacion tarjeta, long numero, string documento = "1.234.567-2")
        {
            var cliente = new ClienteFinalRetail { Nombre = "Juan", Apellido = "Pérez", DocumentoIdentidad = documento, Email = "juan@correo.example", Celular = "099123456" };
            cliente.Direcciones.Add(new Direccion { Calle = "Rivera", Numero = "1234", Ciudad = "Montevideo" });
            cliente.Fidelizaciones.Add(new FidelizacionCliente { Numero = numero, TarjetaFidelizacion = tarjeta, ClienteRetail = cliente });
            return cliente;
        }

        [Fact]
        public async Task Un_cliente_retail_guardado_se_encuentra_con_sus_direcciones_y_tarjetas()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var tarjeta = db.Guardar(new TarjetaFidelizacion { Nombre = "Club" });
                var cliente = NuevoRetail(tarjeta, 555);
                d.Facade.SaveClienteFinalRetail(cliente);

                // The lower-case surname finds the customer saved as 'Pérez', so the quick search
                // ignores case.
                var encontrado = (await d.Facade.QuickFindClientesRetail("pérez", 10)).Single();
                Assert.Equal(cliente.ID, encontrado.ID);
                // A partial document also matches.
                Assert.Equal("1.234.567-2", (await d.Facade.QuickFindClientesRetail("1.234", 10)).Single().DocumentoIdentidad);
                // The base-customer query returns the concrete retail type, not the base class.
                Assert.IsType<ClienteFinalRetail>(d.Facade.GetAllClientesBase(new[] { cliente.ID }.ToList()).Single());

                // The expressions name the collections to load with the object.
                var leido = db.Facade.GetObjectByID<ClienteFinalRetail>(cliente.ID, null, true, x => x.Direcciones, x => x.Fidelizaciones);
                Assert.Equal("Rivera", leido.Direcciones.Single().Calle);
                // Saving assigns the company from StockDatos, although the customer was built
                // without one.
                Assert.Equal(d.Empresa.ID, leido.Empresa.ID);
                Assert.Equal("Rivera", d.Facade.GetClienteRetailByID(cliente.ID).Direcciones.Single().Calle);
                Assert.Equal(555, d.Facade.GetFidelizacionesCliente(cliente.GetEntityID()).Single().Numero);
            }
        }

        [Fact]
        public void Un_cliente_o_empleado_con_tarjeta_se_abre_con_su_tipo_y_se_vuelve_a_guardar_y_la_tarjeta_quitada_se_borra()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var tarjeta = db.Guardar(new TarjetaFidelizacion { Nombre = "Club" });
                var cliente = NuevoRetail(tarjeta, 555);
                d.Facade.SaveClienteFinalRetail(cliente);
                var empleado = new Empleado { Nombre = "Ana" };
                // An employee holds loyalty cards the same way, set as the ClienteRetail of the
                // card.
                empleado.Fidelizaciones.Add(new FidelizacionCliente { Numero = 7, TarjetaFidelizacion = tarjeta, ClienteRetail = empleado });
                d.Facade.SaveEmpleado(empleado);

                var abierto = d.Facade.GetClienteRetailByID(cliente.ID);
                Assert.Equal("Club", abierto.Fidelizaciones.Single().TarjetaFidelizacion.Nombre);
                // Saving objects exactly as they were loaded must succeed for both types.
                d.Facade.SaveClienteFinalRetail(abierto);
                d.Facade.SaveEmpleado(d.Facade.GetEmpleadoByID(empleado.ID));

                // Adds a 5-point movement so that the card has history.
                d.Facade.MovimientoFidelizacionManual(abierto.Fidelizaciones.Single().GetEntityID(), 5, true, "Alta");
                abierto.Fidelizaciones.Remove(abierto.Fidelizaciones.Single());
                // A card with movements cannot be removed; the save is refused.
                Assert.Throws<BusinessException>(() => d.Facade.SaveClienteFinalRetail(abierto));
                // Once its movements are deleted, the same save removes the card.
                db.Sql("DELETE FROM MovimientoFidelizacion");
                d.Facade.SaveClienteFinalRetail(abierto);
                var abiertoEmpleado = d.Facade.GetEmpleadoByID(empleado.ID);
                abiertoEmpleado.Fidelizaciones.Remove(abiertoEmpleado.Fidelizaciones.Single());
                d.Facade.SaveEmpleado(abiertoEmpleado);
                Assert.Empty(d.Facade.GetEmpleadoByID(empleado.ID).Fidelizaciones);
                Assert.Empty(d.Facade.GetClienteRetailByID(cliente.ID).Fidelizaciones);
            }
        }

        [Fact]
        public void Una_tarjeta_agregada_o_quitada_desde_la_fidelizacion_sigue_asi_al_guardar_el_cliente_abierto_antes()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var tarjeta = db.Guardar(new TarjetaFidelizacion { Nombre = "Club" });
                var cliente = NuevoRetail(tarjeta, 1);
                d.Facade.SaveClienteFinalRetail(cliente);
                // Two separate copies of one customer, standing for an open form and a popup.
                var formulario = d.Facade.GetClienteRetailByID(cliente.ID);
                var popup = d.Facade.GetClienteRetailByID(cliente.ID);
                popup.Fidelizaciones.Add(new FidelizacionCliente { Numero = 2, TarjetaFidelizacion = tarjeta, ClienteRetail = popup });
                d.Facade.SaveClienteFinalRetail(popup);
                // Saving the older copy must not delete the card the popup added, so both cards
                // remain.
                d.Facade.SaveClienteFinalRetail(formulario);
                Assert.Equal(2, d.Facade.GetFidelizacionesCliente(cliente.GetEntityID()).Count);

                formulario = d.Facade.GetClienteRetailByID(cliente.ID);
                popup = d.Facade.GetClienteRetailByID(cliente.ID);
                // The popup removes card 1; saving the older copy afterwards must not restore it,
                // and only card 2 is left.
                popup.Fidelizaciones.RemoveAt(0);
                d.Facade.SaveClienteFinalRetail(popup);
                d.Facade.SaveClienteFinalRetail(formulario);
                Assert.Equal(2, d.Facade.GetFidelizacionesCliente(cliente.GetEntityID()).Single().Numero);
            }
        }

        [Fact]
        public void Las_direcciones_cambiadas_agregadas_o_quitadas_de_un_cliente_guardado_se_guardan()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var mayorista = new ClienteMayorista { Nombre = "Ferretería", DatosEmpresa = new DatosEmpresa() };
                mayorista.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion { Direccion = new Direccion { Calle = "18 de Julio" } });
                d.Facade.SaveClienteMayorista(mayorista);
                var abierto = d.Facade.GetClienteMayoristaByID(mayorista.ID);
                // One address is changed and one is added in the same save.
                abierto.DatosEmpresa.Direcciones.Single().Direccion.Calle = "Mercedes";
                abierto.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion { Direccion = new Direccion { Calle = "Colonia" } });
                d.Facade.SaveClienteMayorista(abierto);
                abierto = d.Facade.GetClienteMayoristaByID(mayorista.ID);
                // Reloading keeps the edited address and the new one, in that order.
                Assert.Equal(new[] { "Mercedes", "Colonia" }, abierto.DatosEmpresa.Direcciones.Select(x => x.Direccion.Calle));
                // Removing the first address and saving deletes it, leaving only the added one.
                abierto.DatosEmpresa.Direcciones.RemoveAt(0);
                d.Facade.SaveClienteMayorista(abierto);
                Assert.Equal("Colonia", d.Facade.GetClienteMayoristaByID(mayorista.ID).DatosEmpresa.Direcciones.Single().Direccion.Calle);

                var retail = NuevoRetail(db.Guardar(new TarjetaFidelizacion { Nombre = "Club" }), 1);
                d.Facade.SaveClienteFinalRetail(retail);
                var abiertoRetail = d.Facade.GetClienteRetailByID(retail.ID);
                // Editing a field of a saved retail address is also persisted.
                abiertoRetail.Direcciones.Single().Calle = "Mercedes";
                d.Facade.SaveClienteFinalRetail(abiertoRetail);
                Assert.Equal("Mercedes", d.Facade.GetClienteRetailByID(retail.ID).Direcciones.Single().Calle);
            }
        }

        [Fact]
        public void Un_cliente_sin_nombre_con_correo_invalido_o_tarjeta_de_otro_no_se_guarda()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var tarjeta = db.Guardar(new TarjetaFidelizacion { Nombre = "Club" });
                d.Facade.SaveClienteFinalRetail(NuevoRetail(tarjeta, 1));

                // A name made only of spaces counts as missing.
                Assert.Throws<BusinessException>(() => d.Facade.SaveClienteFinalRetail(new ClienteFinalRetail { Nombre = " " }));
                // A malformed email is refused.
                Assert.Throws<BusinessException>(() => d.Facade.SaveClienteFinalRetail(new ClienteFinalRetail { Nombre = "Ana", Email = "ana@" }));
                // Card number 1 of the same card is already held by the first customer, so the
                // error names that holder.
                var otro = NuevoRetail(tarjeta, 1, "2.345.678-1");
                var ex = Assert.Throws<BusinessException>(() => d.Facade.SaveClienteFinalRetail(otro));
                Assert.Contains("Juan Pérez", ex.Message);
                // The refused customer keeps ID 0, so nothing was inserted.
                Assert.Equal(0, otro.ID);
            }
        }

        [Fact]
        public void Los_clientes_mayoristas_se_numeran_y_su_codigo_no_se_repite()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                // With no wholesale customers, numbering starts at '1'.
                Assert.Equal("1", d.Facade.GetNextNumeroClienteMayorista());
                var cliente = new ClienteMayorista { Nombre = "Ferretería", Codigo = "41", NroClienteContabilidad = "900", DatosEmpresa = new DatosEmpresa() };
                cliente.DatosEmpresa.Direcciones.Add(new DatosEmpresaDireccion { TipoDireccion = TipoDireccion.Todos, Direccion = new Direccion { Calle = "18 de Julio", Ciudad = "Salto" } });
                d.Facade.SaveClienteMayorista(cliente);

                // The next number is one past the highest saved code: 41 gives 42, and the
                // accounting number 900 gives 901.
                Assert.Equal("42", d.Facade.GetNextNumeroClienteMayorista());
                Assert.Equal("901", d.Facade.GetNextNumeroClienteContabilidad());
                // The city filter matches 'Salto' from the lower-case 'salto'.
                Assert.Equal(cliente.ID, d.Facade.GetClientesMayoristasByFilters(ciudad: "salto").Single().ID);
                var leido = d.Facade.GetObjectByID<ClienteMayorista>(cliente.ID, null, true, x => x.DatosEmpresa.Direcciones);
                Assert.Equal(TipoDireccion.Todos, leido.DatosEmpresa.Direcciones.Single().TipoDireccion);
                Assert.Equal(d.Empresa.ID, leido.IDEmpresa);
                // A code already in use cannot be saved again.
                Assert.Throws<BusinessException>(() => d.Facade.SaveClienteMayorista(new ClienteMayorista { Nombre = "Otra", Codigo = "41" }));
            }
        }

        [Fact]
        public void Un_cliente_mayorista_nuevo_se_guarda_con_su_vendedor_y_su_lista_de_precios()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var vendedor = new Empleado { Nombre = "Ana", Apellido = "Silva", DocumentoIdentidad = "3.111.222-3", EsVendedorMayorista = true };
                d.Facade.SaveEmpleado(vendedor);
                var lista = db.Guardar(new ListaPrecio { Nombre = "Mayorista", Moneda = d.Moneda, Activa = true });
                var cliente = new ClienteMayorista { Nombre = "Ferretería", Codigo = "41", EmpresaCliente = "Ferretería SA", NumeroRegistroImpositivo = "210000000012" };
                // Searching by the digits alone finds the document stored with dots and a dash, so
                // punctuation is ignored in the match.
                cliente.Vendedor = d.Facade.GetObjectByID<Empleado>(d.Facade.GetEmpleadosByFilter("3111222", null, null, null, null, null, null, null, false, true).Single().ID);
                // A part of the list's name is enough to find it.
                cliente.ListaPrecio = d.Facade.GetObjectByID<ListaPrecio>(d.Facade.GetListasPreciosByFilters("mayor").Single().ID);
                d.Facade.SaveClienteMayorista(cliente);

                var leido = d.Facade.GetClienteMayoristaByID(cliente.ID);
                Assert.Equal(("Ferretería", "41", "Ferretería SA", "210000000012"), (leido.Nombre, leido.Codigo, leido.EmpresaCliente, leido.NumeroRegistroImpositivo));
                Assert.Equal(vendedor.ID, leido.Vendedor.ID);
                Assert.Equal(lista.ID, leido.ListaPrecio.ID);
            }
        }

        [Fact]
        public void Los_empleados_se_numeran_y_se_buscan_por_documento_nombre_y_tipo()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cajero = db.Guardar(new TipoEmpleado { Nombre = "Cajero" });
                // Only this type is enabled for time control; the one saved through Guardar is
                // not.
                d.Sql("INSERT INTO TipoEmpleado (Nombre, HabilitadoControlHorario) VALUES ('Vendedor', 1)");
                var ana = new Empleado { Nombre = "Ana", Apellido = "Silva", DocumentoIdentidad = "3.111.222-3", TipoEmpleado = cajero, EsVendedorMayorista = true };
                ana.EmpleadosFijos.Add(new SucursalEmpleadosFijos { IDSucursal = d.Centro.ID, TipoEmpleado = cajero });
                d.Facade.SaveEmpleado(ana);
                var beto = new Empleado { Nombre = "Beto", Apellido = "Silva" };
                d.Facade.SaveEmpleado(beto);

                // Employee numbers follow the save order, starting at 1.
                Assert.Equal(1, ana.NumeroEmpleado);
                Assert.Equal(2, beto.NumeroEmpleado);
                var porDocumento = d.Facade.GetEmpleadosByFilter("3111222", null, null, null, null, null, null, null, false, true).Single();
                Assert.True(porDocumento.EsVendedorMayorista);
                // A surname search finds both employees.
                Assert.Equal(2, d.Facade.GetEmpleadosByFilter(null, null, "silva", null, null, null, null, null, false, true).Count);
                // Filtering by type and branch finds Ana through her fixed-staff row.
                Assert.Equal(ana.ID, d.Facade.GetEmpleadosByFilter(null, null, null, null, null, null, cajero.ID, d.Centro.ID).Single().ID);
                // The employee number '2' selects Beto.
                Assert.Equal(beto.ID, d.Facade.GetEmpleadosByFilter(null, null, null, "2", null, null, null, null).Single().ID);
                Assert.Equal("Vendedor", d.Facade.GetAllTipoEmpleadosHabilitadosParaControlHorario().Single().Nombre);
                // Blacklisting Beto hides him from the search while the ninth argument is false;
                // true includes him again.
                d.Sql("UPDATE Cliente SET ListaNegra = 1 WHERE IDCliente = @id", new { id = beto.ID });
                Assert.Equal(ana.ID, d.Facade.GetEmpleadosByFilter(null, null, "silva", null, null, null, null, null, false, true).Single().ID);
                Assert.Equal(2, d.Facade.GetEmpleadosByFilter(null, null, "silva", null, null, null, null, null, true, true).Count);
            }
        }

        [Fact]
        public void Los_puntos_de_una_tarjeta_se_suman_restan_y_fijan_sin_quedar_negativos()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cliente = NuevoRetail(db.Guardar(new TarjetaFidelizacion { Nombre = "Club" }), 7);
                d.Facade.SaveClienteFinalRetail(cliente);
                var fid = cliente.Fidelizaciones.Single().GetEntityID();
                decimal Puntos() => d.Facade.GetFidelizacionesCliente(cliente.GetEntityID()).Single().Puntos;

                // Adding 100 and subtracting 30 leaves 70 points.
                d.Facade.MovimientoFidelizacionManual(fid, 100, true, "Bienvenida");
                d.Facade.MovimientoFidelizacionManual(fid, 30, false, "Canje");
                Assert.Equal(70, Puntos());
                // Subtracting 71 from 70 would go negative and is refused.
                Assert.Throws<BusinessException>(() => d.Facade.MovimientoFidelizacionManual(fid, 71, false, "Canje"));
                // Sets the balance directly to 10, regardless of the previous value.
                d.Facade.UpdatePuntosTarjetaFid(fid, 10);
                Assert.Equal(10, Puntos());
                // A negative balance cannot be set.
                Assert.Throws<BusinessException>(() => d.Facade.UpdatePuntosTarjetaFid(fid, -1));
                // An unknown card ID raises EntityNotFoundException instead of a
                // BusinessException.
                Assert.Throws<EntityNotFoundException>(() => d.Facade.MovimientoFidelizacionManual(new EntityID<FidelizacionCliente>(999), 1, true, "x"));
            }
        }

        [Fact]
        public void Un_asunto_de_cliente_necesita_cliente_y_tipo_existentes()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cliente = NuevoRetail(db.Guardar(new TarjetaFidelizacion { Nombre = "Club" }), 1);
                d.Facade.SaveClienteFinalRetail(cliente);
                var tipo = db.Guardar(new TipoAsuntoCliente { Nombre = "Reclamo" });
                var asunto = new AsuntoCliente { IDCliente = cliente.ID, IDTipoAsuntoCliente = tipo.ID, Comentarios = "Llamar", Vigencia = DateTime.Today };
                d.Facade.SaveAsuntoCliente(asunto);

                Assert.Equal("Llamar", d.Facade.GetObjectByID<AsuntoCliente>(asunto.ID).Comentarios);
                // A subject without a type is refused.
                Assert.Throws<BusinessException>(() => d.Facade.SaveAsuntoCliente(new AsuntoCliente { IDCliente = cliente.ID }));
                // A customer ID that does not exist raises EntityNotFoundException.
                Assert.Throws<EntityNotFoundException>(() => d.Facade.SaveAsuntoCliente(new AsuntoCliente { IDCliente = 999, IDTipoAsuntoCliente = tipo.ID }));
            }
        }

        [Fact]
        public async Task El_usuario_de_la_red_social_se_pide_al_servicio_configurado()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var servicio = new ServidorRedesSocialesApi(ServidorRedesSocialesApi.PuertoLibre()))
            {
                var d = new StockDatos(db);
                // With no service URL configured, the lookup fails.
                Assert.Throws<BusinessException>(() => d.Facade.GetFacebookUser("10001"));
                d.Facade.SetValorParametro(null, ParametrosCodes.URL_API_REDES_SOCIALES, servicio.Direccion);
                using (var http = new HttpClient())
                    (await http.PostAsync(servicio.Direccion + "usuarios", new StringContent("{\"id\":\"10001\",\"name\":\"Juan Pérez\",\"liked_at\":\"2024-05-01T10:00:00\"}", Encoding.UTF8))).EnsureSuccessStatusCode();

                // Spaces around the ID are trimmed.
                var usuario = d.Facade.GetFacebookUser(" 10001 ");
                Assert.Equal("Juan Pérez", usuario.Item1);
                // The picture address is built from the service URL, the user ID and '/picture'.
                Assert.Equal(servicio.Direccion + "10001/picture", usuario.Item2.ToString());
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), usuario.Item3);
                // An ID the service does not know is reported with 'no existe' in the message.
                Assert.Contains("no existe", Assert.Throws<BusinessException>(() => d.Facade.GetFacebookUser("20002")).Message);
            }
        }
    }
}
