/*
 * Builds a MailMessage and an SmtpClient from MailConfiguration and sends the message either
 * blocking or through SmtpClient.SendAsync. CrearMensaje validates settings, recipients and
 * attachment paths, throwing BusinessException with user-facing text. CrearCliente sets server,
 * port, SSL and optional credentials. Both objects are disposed once the send ends, either in a
 * finally block or in the SendCompleted handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Utils;

namespace MileLio.Common.Utils
{
    /// <summary>
    /// Sends mail through the SMTP server of the program's settings (MailConfiguration).
    /// </summary>
    public static class MailUtils
    {
        /// <summary>
        /// Sends plain-text mail with no attachments and no completion callback.
        /// </summary>
        public static void SendMail(MailConfiguration configuracion, string destinatarios, string asunto, string cuerpo, bool asincronico)
        {
            SendMailWithMultipleAttachments(configuracion, destinatarios, asunto, cuerpo, false, null, null, asincronico);
        }

        /// <summary>
        /// Sends the mail to the addresses (separated by comma or semicolon) with the files
        /// attached. Sent asynchronously, the call returns at once and <paramref name="completado"/>
        /// gets the outcome on the caller's synchronisation context (the UI thread); otherwise a
        /// failure is thrown and <paramref name="completado"/> is called after the send.
        /// </summary>
        public static void SendMailWithMultipleAttachments(MailConfiguration configuracion, string destinatarios, string asunto, string cuerpo, bool esHtml,
            List<string> adjuntos, Action<AsyncCompletedEventArgs> completado, bool asincronico)
        {
            // The message is built before the client, so configuration, address and attachment
            // errors are thrown before any client exists.
            var mensaje = CrearMensaje(configuracion, destinatarios, asunto, cuerpo, esHtml, adjuntos);
            var cliente = CrearCliente(configuracion);
            if (!asincronico)
            {
                try
                {
                    cliente.Send(mensaje);
                }
                finally
                {
                    mensaje.Dispose();
                    cliente.Dispose();
                }
                // Reached only when Send did not throw, so on this path the callback always
                // receives a result with no error and no cancellation.
                completado?.Invoke(new AsyncCompletedEventArgs(null, false, null));
                return;
            }
            // In the asynchronous case the method returns before the send ends, so message and
            // client must stay alive until SendCompleted fires and are disposed there.
            cliente.SendCompleted += (s, e) =>
            {
                mensaje.Dispose();
                cliente.Dispose();
                completado?.Invoke(e);
            };
            cliente.SendAsync(mensaje, null);
        }

        private static MailMessage CrearMensaje(MailConfiguration configuracion, string destinatarios, string asunto, string cuerpo, bool esHtml, List<string> adjuntos)
        {
            if (configuracion == null || string.IsNullOrWhiteSpace(configuracion.Servidor))
                throw new BusinessException("No está configurado el servidor de correo.");
            if (string.IsNullOrWhiteSpace(configuracion.Remitente))
                throw new BusinessException("No está configurada la dirección de envío de correo.");
            var direcciones = (destinatarios ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            if (!direcciones.Any())
                throw new BusinessException("Debe indicar a quién enviar el correo.");
            // The sender's display name falls back to the address itself when no name is
            // configured.
            var mensaje = new MailMessage
            {
                From = new MailAddress(configuracion.Remitente, configuracion.NombreRemitente ?? configuracion.Remitente),
                Subject = asunto ?? "",
                Body = cuerpo ?? "",
                IsBodyHtml = esHtml,
                BodyTransferEncoding = System.Net.Mime.TransferEncoding.QuotedPrintable
            };
            // Any failure while adding recipients or attachments disposes the half-built message
            // before the exception propagates.
            try
            {
                foreach (var d in direcciones)
                    mensaje.To.Add(new MailAddress(d));
                foreach (var ruta in adjuntos ?? new List<string>())
                {
                    if (!File.Exists(ruta))
                        throw new BusinessException($"No existe el archivo adjunto {ruta}.");
                    mensaje.Attachments.Add(new Attachment(ruta));
                }
            }
            catch (FormatException ex)
            {
                // MailAddress throws FormatException for a malformed address; that is reported as
                // a business error carrying the framework's message.
                mensaje.Dispose();
                throw new BusinessException("Dirección de correo no válida: " + ex.Message);
            }
            catch
            {
                // Any other exception, including the missing-attachment BusinessException, is
                // rethrown unchanged.
                mensaje.Dispose();
                throw;
            }
            return mensaje;
        }

        private static SmtpClient CrearCliente(MailConfiguration configuracion)
        {
            var cliente = new SmtpClient(configuracion.Servidor, configuracion.Puerto)
            {
                EnableSsl = configuracion.UsarSSL,
                DeliveryMethod = SmtpDeliveryMethod.Network
            };
            // Without a user name, no credentials are set on the client.
            if (!string.IsNullOrWhiteSpace(configuracion.Usuario))
                cliente.Credentials = new NetworkCredential(configuracion.Usuario, configuracion.Password);
            return cliente;
        }
    }
}
