using System.Globalization;
using System.Resources;

namespace MileLio.Commons.Properties
{
    /// <summary>
    /// Strongly typed access to Messages.resx.
    /// </summary>
    public static class Messages
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("MileLio.Commons.Properties.Messages", typeof(Messages).Assembly);
                return resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string ArqueoSelection_GenAsiento_Error
        {
            get { return ResourceManager.GetString("ArqueoSelection_GenAsiento_Error", Culture); }
        }

        public static string ArqueoSelection_GenAsiento_OK
        {
            get { return ResourceManager.GetString("ArqueoSelection_GenAsiento_OK", Culture); }
        }

        public static string Arqueo_GenerarAsientoSoloCierres
        {
            get { return ResourceManager.GetString("Arqueo_GenerarAsientoSoloCierres", Culture); }
        }

        public static string RangoVigencia_Invalido
        {
            get { return ResourceManager.GetString("RangoVigencia_Invalido", Culture); }
        }

        public static string Remito_Edit_NoRecepcionTodoCero
        {
            get { return ResourceManager.GetString("Remito_Edit_NoRecepcionTodoCero", Culture); }
        }
    }
}
