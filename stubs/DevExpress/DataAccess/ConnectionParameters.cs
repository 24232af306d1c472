// Stand-in for the DevExpress suite (DevExpress.DataAccess.ConnectionParameters): written from the callers in src/.
namespace DevExpress.DataAccess.ConnectionParameters
{
    public abstract class DataConnectionParametersBase
    {
    }

    public class CustomStringConnectionParameters : DataConnectionParametersBase
    {
        public string ConnectionString { get; set; }
    }
}
