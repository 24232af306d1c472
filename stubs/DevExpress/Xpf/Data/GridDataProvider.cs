// Stand-in for the DevExpress suite (DevExpress.Xpf.Data): written from the callers in src/.
using DevExpress.Data;

namespace DevExpress.Xpf.Data
{
    /// <summary>The columns a grid reads from its data source.</summary>
    public class GridDataProvider
    {
        public GridDataProvider()
        {
            Columns = new DataColumnInfoCollection();
        }

        public DataColumnInfoCollection Columns { get; }
    }
}
