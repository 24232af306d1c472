using System;
using System.IO;
using System.Linq;
using System.Text;

namespace MileLio.Commons.Utils
{
    /// <summary>
    /// Per-user settings of this PC (e.g. grid layouts), one file per property under the user's
    /// local application data (MileLio/UserProperties/&lt;user ID&gt;).
    /// </summary>
    public static class PropertiesManager
    {
        private static readonly string CarpetaBase =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MileLio", "UserProperties");

        public static void SaveUserProperty(string key, string value, long userID)
        {
            string archivo = Archivo(key, userID);
            Directory.CreateDirectory(Path.GetDirectoryName(archivo));
            File.WriteAllText(archivo, value ?? string.Empty, Encoding.UTF8);
        }

        public static bool ExistsUserProperty(string key, long userID)
        {
            return File.Exists(Archivo(key, userID));
        }

        /// <summary>
        /// The stored value, or null when the user has none.
        /// </summary>
        public static string GetUserProperty(string key, long userID)
        {
            string archivo = Archivo(key, userID);
            return File.Exists(archivo) ? File.ReadAllText(archivo, Encoding.UTF8) : null;
        }

        private static string Archivo(string key, long userID)
        {
            char[] invalidos = Path.GetInvalidFileNameChars();
            string nombre = new string(key.Select(c => invalidos.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(CarpetaBase, userID.ToString(), nombre + ".txt");
        }
    }
}
