using System;
using System.IO;

namespace MileLio.Commons.Utils
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// Environment variable that marks a development or testing PC: DESARROLLO or TESTING.
        /// </summary>
        private const string VariableEntorno = "MILELIO_ENTORNO";

        /// <summary>
        /// The program that is running; the program sets it when it starts.
        /// </summary>
        public static ApplicationID CurrentApplication { get; set; } = ApplicationID.COMMON;

        public static ApplicationID GetCurrentApplication()
        {
            return CurrentApplication;
        }

        public static bool EsPCDesarrollo()
        {
            return EsEntorno("DESARROLLO");
        }

        public static bool EsPCTesting()
        {
            return EsEntorno("TESTING");
        }

        public static bool EsPCDesarrolloOTesting()
        {
            return EsPCDesarrollo() || EsPCTesting();
        }

        /// <summary>
        /// Folder where the files to be sent by mail are written; it is created when missing.
        /// </summary>
        public static string GetMailsToSendFolder()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "MileLio", "MailsToSend");
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        private static bool EsEntorno(string entorno)
        {
            return string.Equals(Environment.GetEnvironmentVariable(VariableEntorno), entorno, StringComparison.OrdinalIgnoreCase);
        }
    }
}
