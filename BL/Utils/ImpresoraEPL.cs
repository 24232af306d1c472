using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using MileLio.Commons.Exceptions;

namespace MileLio.Common.BL.Utils
{
    /// <summary>
    /// Writes documents in EPL (the page language of label and receipt printers) to a printer:
    /// "host:port" is a network printer (raw port, usually 9100); anything else is the path of the
    /// printer's device or share, or of a file.
    /// </summary>
    public static class ImpresoraEPL
    {
        /// <summary>An EPL page written line by line from the top.</summary>
        public class Documento
        {
            private readonly StringBuilder _Comandos = new StringBuilder();
            private int _Y = 20;

            /// <summary>A line of text in one of the printer's fonts (1 to 5, from small to large).</summary>
            public void Texto(int fuente, string texto)
            {
                if (texto == null)
                    return;
                var limpio = texto.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ");
                _Comandos.AppendLine(string.Format(CultureInfo.InvariantCulture, "A20,{0},0,{1},1,1,N,\"{2}\"", _Y, fuente, limpio));
                _Y += fuente >= 4 ? 50 : 30;
            }

            /// <summary>A horizontal rule across the page.</summary>
            public void Linea()
            {
                _Comandos.AppendLine(string.Format(CultureInfo.InvariantCulture, "LO20,{0},760,2", _Y + 5));
                _Y += 20;
            }

            public override string ToString()
            {
                return "\nN\nq812\n" + string.Format(CultureInfo.InvariantCulture, "Q{0},24\n", _Y + 40) + _Comandos.ToString().Replace("\r\n", "\n") + "P1\n";
            }
        }

        /// <summary>Sends the EPL text to the printer.</summary>
        public static void Enviar(string impresora, string epl)
        {
            if (string.IsNullOrWhiteSpace(impresora))
                throw new BusinessException("No hay impresora configurada.");
            var bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(epl);
            try
            {
                var separador = impresora.LastIndexOf(':');
                if (separador > 1 && int.TryParse(impresora.Substring(separador + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var puerto))
                {
                    using (var cliente = new TcpClient())
                    {
                        cliente.Connect(impresora.Substring(0, separador), puerto);
                        using (var stream = cliente.GetStream())
                            stream.Write(bytes, 0, bytes.Length);
                    }
                    return;
                }
                using (var stream = new FileStream(impresora, File.Exists(impresora) ? FileMode.Open : FileMode.Create, FileAccess.Write))
                {
                    if (stream.CanSeek)
                        stream.Seek(0, SeekOrigin.End);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is UnauthorizedAccessException)
            {
                throw new BusinessException($"No se pudo imprimir en {impresora}: {ex.Message}");
            }
        }
    }
}
