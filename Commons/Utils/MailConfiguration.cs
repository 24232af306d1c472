namespace MileLio.Commons.Utils
{
    /// <summary>
    /// The settings of the mail server that the program sends mail through; the program sets it
    /// when it starts.
    /// </summary>
    public class MailConfiguration
    {
        /// <summary>The SMTP server's host name or address.</summary>
        public string Servidor { get; set; }

        public int Puerto { get; set; } = 25;

        public bool UsarSSL { get; set; }

        /// <summary>The account to log in with; none when empty.</summary>
        public string Usuario { get; set; }

        public string Password { get; set; }

        /// <summary>The address the mail goes out from.</summary>
        public string Remitente { get; set; }

        public string NombreRemitente { get; set; }
    }
}
