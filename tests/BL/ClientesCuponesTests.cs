/*
 * Issues and mails retail customers' discount coupons through the facade, using a small in-process
 * SMTP server that records the DATA of each message. In the first test a saved customer gets a
 * coupon from GenerarCuponPromo, and EnviarCuponMail sends it with a document to the local
 * server's port; completion arrives through a callback, which the test waits on before checking
 * the message and the coupon's FechaEnvio. The second test checks that the lookup matches a coupon
 * by address, that a customer without an address gets no coupon, and that a used coupon and a
 * configuration without a server are refused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MileLio.Common.Utils;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Xunit;

namespace MileLio.Tests.BL
{
    /// <summary>
    /// The discount coupon of the retail customer edit: issued once per customer or address,
    /// mailed through the SMTP server of the settings with its document, and not sent once used.
    /// </summary>
    public class ClientesCuponesTests
    {
        /// <summary>A tiny SMTP server on localhost that keeps the messages (the DATA) it receives.</summary>
        private sealed class ServidorSmtp : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, which Puerto reads back once the listener
            /// has started.
            /// </summary>
            private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);

            public ServidorSmtp()
            {
                _Listener.Start();
                // The accept loop runs in the background, so the constructor returns as soon as
                // the listener is up.
                Task.Run(Atender);
            }

            public int Puerto => ((IPEndPoint)_Listener.LocalEndpoint).Port;

            public List<string> Mensajes { get; } = new List<string>();

            /// <summary>
            /// Serves one connection at a time and answers 250 to every command other than DATA and
            /// QUIT, which is enough for a client's handshake and envelope commands.
            /// </summary>
            private async Task Atender()
            {
                while (true)
                {
                    TcpClient cliente;
                    try
                    {
                        cliente = await _Listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        // Stopping the listener in Dispose makes the pending accept throw, which
                        // ends the loop.
                        return;
                    }
                    using (cliente)
                    using (var stream = cliente.GetStream())
                    using (var lector = new StreamReader(stream, Encoding.ASCII))
                    using (var escritor = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        escritor.WriteLine("220 localhost");
                        string linea;
                        while ((linea = lector.ReadLine()) != null)
                        {
                            // Commands are matched after upper-casing, so lower-case verbs work
                            // the same.
                            var comando = linea.ToUpperInvariant();
                            if (comando.StartsWith("DATA"))
                            {
                                escritor.WriteLine("354 fin con punto");
                                var datos = new StringBuilder();
                                // A line holding only a dot ends the message body; the dot itself
                                // is not stored.
                                while ((linea = lector.ReadLine()) != null && linea != ".")
                                    datos.AppendLine(linea);
                                // The list is written from the background task while the test
                                // reads it from its own thread.
                                lock (Mensajes)
                                    Mensajes.Add(datos.ToString());
                                escritor.WriteLine("250 recibido");
                            }
                            else if (comando.StartsWith("QUIT"))
                            {
                                escritor.WriteLine("221 chau");
                                break;
                            }
                            else
                                escritor.WriteLine("250 ok");
                        }
                    }
                }
            }

            public void Dispose()
            {
                _Listener.Stop();
            }
        }

        /// <summary>
        /// Saves a retail customer with the given address; null gives a customer without one.
        /// </summary>
        private static ClienteFinalRetail GuardarCliente(StockDatos d, string email)
        {
            var cliente = new ClienteFinalRetail { Nombre = "Lucía", Apellido = "Gómez", Email = email };
            d.Facade.SaveClienteFinalRetail(cliente);
            return cliente;
        }

        [Fact]
        public void El_cupon_se_envia_por_correo_con_su_documento_y_queda_registrado()
        {
            using (var db = new BaseDeDatosTemporal())
            using (var smtp = new ServidorSmtp())
            {
                var d = new StockDatos(db);
                var cliente = GuardarCliente(d, "lucia@correo.example");
                // A new customer has no coupon yet.
                Assert.Null(d.Facade.GetUltimoCuponPromo(new EntityID<Cliente>(cliente.ID), cliente.Email));
                var cupon = d.Facade.GenerarCuponPromo(cliente);
                var documento = Path.Combine(Path.GetTempPath(), "cupon-" + Guid.NewGuid().ToString("N") + ".pdf");
                File.WriteAllText(documento, "CUPON-DOCUMENTO");
                var configuracion = new MailConfiguration { Servidor = "localhost", Puerto = smtp.Puerto, Remitente = "ventas@tienda.example" };
                AsyncCompletedEventArgs resultado = null;
                using (var fin = new ManualResetEventSlim())
                {
                    // Sending is asynchronous and reports through the callback; the 20-second wait
                    // turns a send that never completes into a failed assertion instead of a hang.
                    d.Facade.EnviarCuponMail(cupon, documento, configuracion, e => { resultado = e; fin.Set(); });
                    Assert.True(fin.Wait(TimeSpan.FromSeconds(20)));
                }
                // The document is deleted only after the send has completed.
                File.Delete(documento);

                Assert.Null(resultado.Error);
                var mensaje = smtp.Mensajes.Single();
                Assert.Contains("lucia@correo.example", mensaje);
                Assert.Contains(cupon.Codigo, mensaje);
                // The attachment is Base64-encoded and may be wrapped over several lines, so line
                // breaks are removed before searching for it.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("CUPON-DOCUMENTO")), mensaje.Replace("\r\n", ""));
                // With a null address the lookup goes by customer alone; the coupon now carries
                // its send date.
                var ultimo = d.Facade.GetUltimoCuponPromo(new EntityID<Cliente>(cliente.ID), null);
                Assert.Equal(cupon.ID, ultimo.ID);
                Assert.NotNull(ultimo.FechaEnvio);
            }
        }

        [Fact]
        public void Un_cupon_es_por_cliente_o_correo_y_uno_usado_no_se_envia()
        {
            using (var db = new BaseDeDatosTemporal())
            {
                var d = new StockDatos(db);
                var cliente = GuardarCliente(d, "lucia@correo.example");
                var cupon = d.Facade.GenerarCuponPromo(cliente);
                var otro = GuardarCliente(d, "otra@correo.example");
                // A second customer whose address differs only by a leading space and letter case
                // still finds the first coupon, so the lookup trims and ignores case.
                Assert.Equal(cupon.ID, d.Facade.GetUltimoCuponPromo(new EntityID<Cliente>(otro.ID), " LUCIA@correo.example").ID);
                // A customer without an address cannot be issued a coupon.
                Assert.Throws<BusinessException>(() => d.Facade.GenerarCuponPromo(GuardarCliente(d, null)));

                // Setting FechaUso on the object in memory is enough for the send to be refused.
                cupon.FechaUso = DateTime.Today;
                var configuracion = new MailConfiguration { Servidor = "localhost", Puerto = 1, Remitente = "ventas@tienda.example" };
                Assert.Throws<BusinessException>(() => d.Facade.EnviarCuponMail(cupon, null, configuracion, null));
                // A configuration with a sender but no server makes SendMail throw a
                // BusinessException.
                Assert.Throws<BusinessException>(() => MailUtils.SendMail(new MailConfiguration { Remitente = "a@b.example" }, "x@y.example", "s", "c", false));
            }
        }
    }
}
