using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using MileLio.Common.BL;
using MileLio.Common.BL.Model.Licenciamiento;
using MileLio.Commons;
using MileLio.Commons.UI;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using MileLio.Entities;

namespace MileLio.Start
{
    /// <summary>
    /// Start: MileLio.Start.exe usuario password Pantalla. Logs the user in and opens the screen of that class name.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                MessageBox.Show("Uso: MileLio.Start usuario password Pantalla");
                return 1;
            }

            string connectionString = ConfigurationManager.ConnectionStrings["MileLio"].ConnectionString;
            string mainServerConnectionString = ConfigurationManager.ConnectionStrings["MileLioMainServer"]?.ConnectionString;
            CommonFacade.Configurar(connectionString, mainServerConnectionString, FacadeType.MileLioManager);
            var facade = new CommonFacade();
            PrincipalBase.MailConfiguration = new MailConfiguration
            {
                Servidor = ConfigurationManager.AppSettings["ServidorMail"],
                Puerto = (int)(Setting("PuertoMail") ?? 25),
                Remitente = ConfigurationManager.AppSettings["RemitenteMail"]
            };
            LicenceApiClient.UrlBase = ConfigurationManager.AppSettings["UrlLicencias"];
            ArchivosCommonMgr.UrlAlmacenamiento = ConfigurationManager.AppSettings["UrlAlmacenamientoArchivos"];

            if (facade.GetAllEmptyObject<Usuario>().Count == 0)
            {
                var primero = new Usuario { NombreUsuario = args[0] };
                facade.SaveObject(primero);
                facade.SetPassword(primero.ID, args[1]);
            }

            var sesion = new SesionUsuario(facade, new CommonFacade(facade.GetMainServerConnectionString()),
                Setting("IDEmpresa"), Setting("IDSucursal"), Setting("IDPOS"));
            if (sesion.GetUsuario(args[0], args[1]) == null)
            {
                MessageBox.Show("Usuario o contraseña incorrectos.");
                return 1;
            }

            Type tipo = typeof(CommonApp).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == args[2] && typeof(CasoUso).IsAssignableFrom(t) && !t.IsAbstract);
            if (tipo == null)
            {
                MessageBox.Show("No existe la pantalla " + args[2] + ".");
                return 1;
            }

            var app = new App();
            foreach (string estilo in new[] { "ClientesDataTemplate", "ContentTitle", "DatoXFieldEditorStyle", "EditorButtons", "GridResources", "TextEditStyle" })
                app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Commons_UI;component/Styles/" + estilo + ".xaml", UriKind.Relative) });
            var aplicacion = new AplicacionComun(sesion, facade, null);
            app.Startup += (s, e) => aplicacion.Attach((CasoUso)Activator.CreateInstance(tipo, aplicacion), null, null);
            return app.Run();
        }

        private static long? Setting(string clave)
        {
            long valor;
            return long.TryParse(ConfigurationManager.AppSettings[clave], out valor) ? valor : (long?)null;
        }
    }
}
