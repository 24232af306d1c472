// Stand-in for the DevExpress suite (DevExpress.XtraGrid): written from the callers in src/.
namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Value,
        Custom
    }
}
