using System.Collections.Generic;
using System.Windows;
using MileLio.Commons.UI.Controls;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Commons.UI.BaseWindows
{
    /// <summary>
    /// Base of the program's main window. Its static members hold the settings and shared lists
    /// of the session, which the main window loads after login and every screen reads; lists
    /// start empty and flags false until then.
    /// </summary>
    public class PrincipalBase : Window
    {
        static PrincipalBase()
        {
            SKUFilterCalidadesHabilitadas = new List<Calidad>();
            SKUFilterUnidadesGestionHabilitadas = new List<UnidadGestion>();
            SKUFilterUnidadesGestionAll = new List<UnidadGestion>();
            SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias = new List<UnidadGestion>();
            AllCategoriasProducto = new List<CategoriaProducto>();
            AllTemporadas = new List<Temporada>();
            ConfiguracionCamposDato = new List<ConfiguracionCampoDatoX>();
        }

        /// <summary>
        /// The qualities that product searches take by default.
        /// </summary>
        public static List<Calidad> SKUFilterCalidadesHabilitadas { get; set; }

        /// <summary>
        /// The management units that product searches take by default.
        /// </summary>
        public static List<UnidadGestion> SKUFilterUnidadesGestionHabilitadas { get; set; }

        public static List<UnidadGestion> SKUFilterUnidadesGestionAll { get; set; }

        /// <summary>
        /// Every management unit, each with its structures and category values loaded.
        /// </summary>
        public static List<UnidadGestion> SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias { get; set; }

        public static List<CategoriaProducto> AllCategoriasProducto { get; set; }

        public static List<Temporada> AllTemporadas { get; set; }

        /// <summary>
        /// The extra fields configured for the tables that the edit forms show.
        /// </summary>
        public static List<ConfiguracionCampoDatoX> ConfiguracionCamposDato { get; set; }

        public static bool GestionStockPorLoteHabilitado { get; set; }

        public static bool SKUFilterAllowFilterByProveedorParam { get; set; }

        public static bool SKUFilterIncludeCategoriasByDefaultParam { get; set; }

        /// <summary>
        /// Null when the parameter is not set, and the product search then uses its own default.
        /// </summary>
        public static ParametroValor SKUFilterIncludeStockEmpresaByDefaultParam { get; set; }

        /// <summary>
        /// The kind of customer that customer pickers start with.
        /// </summary>
        public static TipoCliente TipoClienteSeleccionDefaultParam { get; set; }

        public static MailConfiguration MailConfiguration { get; set; }

        /// <summary>
        /// Brings the web order notifications that the main window shows up to date; a main
        /// window that shows them overrides this.
        /// </summary>
        public virtual void OMSNotificationRefresh()
        {
        }
    }
}
