using System.Globalization;
using System.Resources;

namespace MileLio.Commons.Properties
{
    /// <summary>
    /// Strongly typed access to EntitiesFields.resx.
    /// </summary>
    public static class EntitiesFields
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("MileLio.Commons.Properties.EntitiesFields", typeof(EntitiesFields).Assembly);
                return resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string ArqueoValorCaja_MontoReal
        {
            get { return ResourceManager.GetString("ArqueoValorCaja_MontoReal", Culture); }
        }

        public static string ArqueoValorCaja_MontoTeorico
        {
            get { return ResourceManager.GetString("ArqueoValorCaja_MontoTeorico", Culture); }
        }

        public static string Entity_Calidad
        {
            get { return ResourceManager.GetString("Entity_Calidad", Culture); }
        }

        public static string Entity_ListaPrecio
        {
            get { return ResourceManager.GetString("Entity_ListaPrecio", Culture); }
        }

        public static string Entity_Proveedor
        {
            get { return ResourceManager.GetString("Entity_Proveedor", Culture); }
        }

        public static string Entity_Remito
        {
            get { return ResourceManager.GetString("Entity_Remito", Culture); }
        }

        public static string Entity_ReporteLayout
        {
            get { return ResourceManager.GetString("Entity_ReporteLayout", Culture); }
        }

        public static string Entity_Sucursal
        {
            get { return ResourceManager.GetString("Entity_Sucursal", Culture); }
        }

        public static string Entity_Talle
        {
            get { return ResourceManager.GetString("Entity_Talle", Culture); }
        }

        public static string Entity_TarjetaFidelizacion
        {
            get { return ResourceManager.GetString("Entity_TarjetaFidelizacion", Culture); }
        }

        public static string Entity_Temporada
        {
            get { return ResourceManager.GetString("Entity_Temporada", Culture); }
        }

        public static string Entity_UnidadGestion
        {
            get { return ResourceManager.GetString("Entity_UnidadGestion", Culture); }
        }

        public static string Property_CantidadEnviar
        {
            get { return ResourceManager.GetString("Property_CantidadEnviar", Culture); }
        }

        public static string Property_CantidadRecibida
        {
            get { return ResourceManager.GetString("Property_CantidadRecibida", Culture); }
        }

        public static string Property_Comentarios
        {
            get { return ResourceManager.GetString("Property_Comentarios", Culture); }
        }

        public static string Property_Documento
        {
            get { return ResourceManager.GetString("Property_Documento", Culture); }
        }

        public static string Property_EsSaldo
        {
            get { return ResourceManager.GetString("Property_EsSaldo", Culture); }
        }

        public static string Property_FechaArribo
        {
            get { return ResourceManager.GetString("Property_FechaArribo", Culture); }
        }

        public static string Property_Importado
        {
            get { return ResourceManager.GetString("Property_Importado", Culture); }
        }

        public static string Property_Puntos
        {
            get { return ResourceManager.GetString("Property_Puntos", Culture); }
        }

        public static string Property_StockTeorico
        {
            get { return ResourceManager.GetString("Property_StockTeorico", Culture); }
        }

        public static string Property_TagOn
        {
            get { return ResourceManager.GetString("Property_TagOn", Culture); }
        }

        public static string SKU_Bloqueado
        {
            get { return ResourceManager.GetString("SKU_Bloqueado", Culture); }
        }

        public static string TipoDocumento_Nombre
        {
            get { return ResourceManager.GetString("TipoDocumento_Nombre", Culture); }
        }
    }
}
