// Stand-in for the DevExpress suite (DevExpress.DashboardCommon): written from the callers in src/.
using System;
using System.Collections.Generic;
using DevExpress.DataAccess.ConnectionParameters;

namespace DevExpress.DashboardCommon
{
    public class DashboardParameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>Lets a handler change the connection a dashboard data source is about to open.</summary>
    public class DashboardConfigureDataConnectionEventArgs : EventArgs
    {
        public DashboardConfigureDataConnectionEventArgs(DataConnectionParametersBase connectionParameters)
        {
            ConnectionParameters = connectionParameters;
        }

        public DataConnectionParametersBase ConnectionParameters { get; }
    }

    /// <summary>Lets a handler set the dashboard's parameter values before its data is queried.</summary>
    public class CustomParametersEventArgs : EventArgs
    {
        public CustomParametersEventArgs(IList<DashboardParameter> parameters)
        {
            Parameters = parameters;
        }

        public IList<DashboardParameter> Parameters { get; }
    }
}
