/*
 * Hosts a DevExpress dashboard and supplies its runtime settings. The data connection takes the
 * application's SQL connection string from Facade, and the ID_Empresa dashboard parameter, when
 * present, is set to the current session's company ID.
 */
using System.Linq;
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.UI.Interfaces;
using DevExpress.DashboardCommon;
using DevExpress.DataAccess.ConnectionParameters;

namespace MileLio.Commons.UI.OMS
{
    /// <summary>
    /// Interaction logic for OrdenWebDashboard.xaml
    /// </summary>
    public partial class OrdenWebDashboard : CasoUso
    {
        public OrdenWebDashboard()
        {
            InitializeComponent();
        }
        
        public OrdenWebDashboard(IIPointApp app): base(app){
            InitializeComponent();
        }

        private void dashboard_ConfigureDataConnection(object sender, DevExpress.DashboardCommon.DashboardConfigureDataConnectionEventArgs e)
        {
            // The connection string stored in the dashboard definition is replaced with the
            // application's own one.
            var param = e.ConnectionParameters as CustomStringConnectionParameters;
            param.ConnectionString = Facade.GetSqlConnection().ConnectionString;
        }

        private void dashboard_CustomParameters(object sender, DevExpress.DashboardCommon.CustomParametersEventArgs e)
        {
            // Dashboards without an ID_Empresa parameter are left unchanged.
            var paramEmpresa = e.Parameters.Where(x=>x.Name == "ID_Empresa").FirstOrDefault();
            if(paramEmpresa != null)
                paramEmpresa.Value = App.SessionManager.Empresa.ID;
        }

    }
}
