/*
 * Starts a single screen of the library as a program of its own, from three arguments: user name,
 * password and the screen's class name. Main loads connection strings and settings into static
 * configuration, creates the first user when there are no users, logs in and fills the lookup
 * lists that PrincipalBase holds. It then finds the screen type by reflection and runs the WPF
 * application, whose Startup opens the screen through Abrir. Bad arguments, a failed login or an
 * unknown screen show a message and return exit code 1. After the run starts, unhandled UI
 * exceptions are reported and the program ends once no window is visible.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows;
using MileLio.Common.BL;
using MileLio.Common.BL.Model.Licenciamiento;
using MileLio.Commons;
using MileLio.Commons.UI;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using MileLio.Commons.UI.Stock;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Start
{
    /// <summary>
    /// Start: MileLio.Start.exe usuario password Pantalla. Logs the user in and opens the screen of that class name.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// WPF needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Arguments after the third are ignored.
            if (args.Length < 3)
            {
                MessageBox.Show("Uso: MileLio.Start usuario password Pantalla");
                return 1;
            }

            // The MileLio connection string must exist; the main-server one is optional and may be
            // null.
            string connectionString = ConfigurationManager.ConnectionStrings["MileLio"].ConnectionString;
            string mainServerConnectionString = ConfigurationManager.ConnectionStrings["MileLioMainServer"]?.ConnectionString;
            // The facade type is configured statically before the first CommonFacade is built.
            CommonFacade.Configurar(connectionString, mainServerConnectionString, FacadeType.MileLioManager);
            var facade = new CommonFacade();
            // The port falls back to 25 when PuertoMail is missing or not numeric. SSL is on only
            // for the exact text "true", so "True" leaves it off.
            PrincipalBase.MailConfiguration = new MailConfiguration
            {
                Servidor = ConfigurationManager.AppSettings["ServidorMail"],
                Puerto = (int)(Setting("PuertoMail") ?? 25),
                Remitente = ConfigurationManager.AppSettings["RemitenteMail"],
                NombreRemitente = ConfigurationManager.AppSettings["NombreRemitenteMail"],
                UsarSSL = ConfigurationManager.AppSettings["UsarSSLMail"] == "true",
                Usuario = ConfigurationManager.AppSettings["UsuarioMail"],
                Password = ConfigurationManager.AppSettings["PasswordMail"]
            };
            LicenceApiClient.UrlBase = ConfigurationManager.AppSettings["UrlLicencias"];
            ArchivosCommonMgr.UrlAlmacenamiento = ConfigurationManager.AppSettings["UrlAlmacenamientoArchivos"];
            ApplicationID applicationID;
            // Set only when the setting parses as an enum member name or number; otherwise
            // CurrentApplication keeps its current value.
            if (Enum.TryParse(ConfigurationManager.AppSettings["ApplicationID"], out applicationID))
                ApplicationHelper.CurrentApplication = applicationID;

            // When there are no users, the command-line user is created with the given password,
            // so the login below can succeed.
            if (facade.GetAllEmptyObject<Usuario>().Count == 0)
            {
                var primero = new Usuario { NombreUsuario = args[0] };
                facade.SaveObject(primero);
                facade.SetPassword(primero.ID, args[1]);
            }

            // The second facade uses the main server's connection string. Company, branch and POS
            // ids are optional settings, null when missing or not numeric.
            var sesion = new SesionUsuario(facade, new CommonFacade(facade.GetMainServerConnectionString()),
                Setting("IDEmpresa"), Setting("IDSucursal"), Setting("IDPOS"));
            // A successful GetUsuario also sets the session on both facades.
            if (sesion.GetUsuario(args[0], args[1]) == null)
            {
                MessageBox.Show("Usuario o contraseña incorrectos.");
                return 1;
            }

            // The units are loaded once, with the Estructura[0].Categoria path passed to the
            // facade. The same list instance fills four PrincipalBase properties, so a change made
            // through one is seen through all of them.
            List<UnidadGestion> unidadesGestion = facade.GetAllEmptyObject<UnidadGestion>(null, false, x => x.Estructura[0].Categoria);
            PrincipalBase.SKUFilterCalidadesHabilitadas = facade.GetAllEmptyObject<Calidad>();
            PrincipalBase.SKUFilterUnidadesGestionHabilitadas = unidadesGestion;
            PrincipalBase.SKUFilterUnidadesGestionAll = unidadesGestion;
            PrincipalBase.SKUFilterUnidadesGestionAllConEstructuraYValoresCategorias = unidadesGestion;
            PrincipalBase.AllCategoriasProducto = facade.GetAllEmptyObject<CategoriaProducto>();
            PrincipalBase.AllTemporadas = facade.GetAllEmptyObject<Temporada>();
            PrincipalBase.ConfiguracionCamposDato = facade.GetAllEmptyObject<ConfiguracionCampoDatoX>();

            // The match is on the simple class name, case-sensitive, among non-abstract CasoUso
            // types in CommonApp's assembly; when two types share a name, the first one found is
            // used.
            Type tipo = typeof(CommonApp).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == args[2] && typeof(CasoUso).IsAssignableFrom(t) && !t.IsAbstract);
            if (tipo == null)
            {
                MessageBox.Show("No existe la pantalla " + args[2] + ".");
                return 1;
            }

            // With OnExplicitShutdown the program keeps running while screens are hidden, until
            // Shutdown is called, as TerminarSinPantallas does.
            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // PrincipalBase is made MainWindow without being shown.
            app.MainWindow = new PrincipalBase();
            // Merges six style dictionaries from the Commons_UI assembly into the application
            // resources, where the screens' resource lookups can reach them.
            foreach (string estilo in new[] { "ClientesDataTemplate", "ContentTitle", "DatoXFieldEditorStyle", "EditorButtons", "GridResources", "TextEditStyle" })
                app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Commons_UI;component/Styles/" + estilo + ".xaml", UriKind.Relative) });
            // The root application has no use-case id.
            var aplicacion = new AplicacionComun(sesion, facade, null);
            // UI-thread exceptions are marked handled and reported; the visibility check that
            // follows ends the program if the failing screen left no visible window.
            app.DispatcherUnhandledException += (s, e) =>
            {
                e.Handled = true;
                ExceptionHandler.HandleException(e.Exception);
                AplicacionComun.TerminarSinPantallas();
            };
            // The screen opens in Startup, after Run has started the dispatcher.
            app.Startup += (s, e) => Abrir(aplicacion, tipo);
            return app.Run();
        }

        /// <summary>
        /// Opens the screen as the program's own code does: a selection window through its base's
        /// GetInstance, with no selection; an edit form on a new record (a delivery note of the first
        /// remito document type, an order through Nuevo); any other with its constructor's defaults.
        /// </summary>
        private static void Abrir(AplicacionComun aplicacion, Type tipo)
        {
            // The wait helper is created with no owner screen and covers the whole opening.
            using (var wait = new WaitCursorHelper(null))
            {
                if (tipo == typeof(RemitoEdit))
                {
                    // First throws InvalidOperationException when no REMITO document type exists.
                    aplicacion.NewRemito(null, aplicacion.Facade.GetTiposDocumento(TipoDoc.REMITO).First().ID, wait);
                    return;
                }
                if (tipo == typeof(PedidoEdit))
                {
                    // A new order with esOrigen false and no origin branch.
                    aplicacion.NewPedido(null, false, null, wait);
                    return;
                }
                CasoUso casoUso;
                // The lookup needs exactly this parameter list; FlattenHierarchy also finds a
                // public static GetInstance declared on a base class.
                MethodInfo getInstance = tipo.GetMethod("GetInstance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy,
                    null, new[] { typeof(IIPointApp), typeof(SelectionType), typeof(WaitCursorHelper), typeof(bool) }, null);
                if (getInstance != null)
                    casoUso = (CasoUso)getInstance.Invoke(null, new object[] { aplicacion, SelectionType.None, wait, false });
                else
                {
                    // Otherwise the first public constructor is used whose first parameter is
                    // IIPointApp and whose other parameters are all optional; each optional one
                    // gets its declared default. For example, (IIPointApp app, bool x = true) is
                    // invoked with (aplicacion, true). First throws when no constructor fits.
                    ConstructorInfo constructor = tipo.GetConstructors().First(c => c.GetParameters().FirstOrDefault()?.ParameterType == typeof(IIPointApp)
                        && c.GetParameters().Skip(1).All(p => p.IsOptional));
                    casoUso = (CasoUso)constructor.Invoke(new object[] { aplicacion }.Concat(constructor.GetParameters().Skip(1).Select(p => p.DefaultValue)).ToArray());
                }
                // Select is made generic over the first type argument of the screen's direct base
                // type. For example, a screen whose base is a generic class over Pedido calls
                // Select<Pedido>(null, wait). A non-generic direct base makes the index throw.
                if (casoUso is EntityEditForm)
                    typeof(EntityEditForm).GetMethod("Select").MakeGenericMethod(tipo.BaseType.GetGenericArguments()[0]).Invoke(casoUso, new object[] { null, wait });
                // Attached with no caller window.
                aplicacion.Attach(casoUso, null, wait);
            }
        }

        /// <summary>
        /// Reads an app setting as a long. "12" gives 12; a missing value, "12.5" or "abc" gives
        /// null.
        /// </summary>
        private static long? Setting(string clave)
        {
            long valor;
            return long.TryParse(ConfigurationManager.AppSettings[clave], out valor) ? valor : (long?)null;
        }
    }
}
