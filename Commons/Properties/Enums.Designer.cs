using System.Globalization;
using System.Resources;

namespace MileLio.Commons.Properties
{
    /// <summary>
    /// Strongly typed access to Enums.resx.
    /// </summary>
    public static class Enums
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("MileLio.Commons.Properties.Enums", typeof(Enums).Assembly);
                return resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string CondicionIVA_Inscripto
        {
            get { return ResourceManager.GetString("CondicionIVA_Inscripto", Culture); }
        }

        public static string CondicionIVA_RespInscripto
        {
            get { return ResourceManager.GetString("CondicionIVA_RespInscripto", Culture); }
        }

        public static string EstadoPedido_Aprobado
        {
            get { return ResourceManager.GetString("EstadoPedido_Aprobado", Culture); }
        }

        public static string EstadoPedido_Cerrado
        {
            get { return ResourceManager.GetString("EstadoPedido_Cerrado", Culture); }
        }

        public static string EstadoPedido_Confirmado
        {
            get { return ResourceManager.GetString("EstadoPedido_Confirmado", Culture); }
        }

        public static string EstadoPedido_Dañado
        {
            get { return ResourceManager.GetString("EstadoPedido_Dañado", Culture); }
        }

        public static string EstadoPedido_Entregado
        {
            get { return ResourceManager.GetString("EstadoPedido_Entregado", Culture); }
        }

        public static string EstadoPedido_Enviado
        {
            get { return ResourceManager.GetString("EstadoPedido_Enviado", Culture); }
        }

        public static string EstadoPedido_Observado
        {
            get { return ResourceManager.GetString("EstadoPedido_Observado", Culture); }
        }

        public static string EstadoPedido_Pagado
        {
            get { return ResourceManager.GetString("EstadoPedido_Pagado", Culture); }
        }

        public static string EstadoPedido_Pendiente
        {
            get { return ResourceManager.GetString("EstadoPedido_Pendiente", Culture); }
        }

        public static string EstadoPedido_Recibido
        {
            get { return ResourceManager.GetString("EstadoPedido_Recibido", Culture); }
        }

        public static string TipoArqueo_Apertura
        {
            get { return ResourceManager.GetString("TipoArqueo_Apertura", Culture); }
        }

        public static string TipoArqueo_Cierre
        {
            get { return ResourceManager.GetString("TipoArqueo_Cierre", Culture); }
        }

        public static string TipoDocumento_CierreZ_Code
        {
            get { return ResourceManager.GetString("TipoDocumento_CierreZ_Code", Culture); }
        }

        public static string TipoPedido_A_CLIENTE
        {
            get { return ResourceManager.GetString("TipoPedido_A_CLIENTE", Culture); }
        }

        public static string TipoPedido_CONSIGNACION
        {
            get { return ResourceManager.GetString("TipoPedido_CONSIGNACION", Culture); }
        }

        public static string TipoPedido_ENTRE_EMPRESAS
        {
            get { return ResourceManager.GetString("TipoPedido_ENTRE_EMPRESAS", Culture); }
        }

        public static string TipoPedido_INTERNO
        {
            get { return ResourceManager.GetString("TipoPedido_INTERNO", Culture); }
        }

        public static string TipoRegistroImpositivo_CUIT
        {
            get { return ResourceManager.GetString("TipoRegistroImpositivo_CUIT", Culture); }
        }

        public static string TipoRegistroImpositivo_RUT
        {
            get { return ResourceManager.GetString("TipoRegistroImpositivo_RUT", Culture); }
        }

        public static string TipoRegistroImpositivo_RUT_PY
        {
            get { return ResourceManager.GetString("TipoRegistroImpositivo_RUT_PY", Culture); }
        }

        public static string TipoRemitoExterno_DE_CLIENTE
        {
            get { return ResourceManager.GetString("TipoRemitoExterno_DE_CLIENTE", Culture); }
        }

        public static string TipoRemitoExterno_DE_PROVEEDOR
        {
            get { return ResourceManager.GetString("TipoRemitoExterno_DE_PROVEEDOR", Culture); }
        }

        public static string TipoRemito_A_CLIENTE
        {
            get { return ResourceManager.GetString("TipoRemito_A_CLIENTE", Culture); }
        }

        public static string TipoRemito_INTERNO
        {
            get { return ResourceManager.GetString("TipoRemito_INTERNO", Culture); }
        }
    }
}
