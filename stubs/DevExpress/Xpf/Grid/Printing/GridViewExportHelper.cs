// Stand-in for the DevExpress WPF suite: the wrappers that describe a grid view's columns and rows to an export.
namespace DevExpress.Xpf.Grid.Printing
{
    public class ColumnWrapper
    {
        public ColumnWrapper(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }

    public class RowBaseWrapper
    {
    }

    /// <summary>Describes a view being exported; the export's cell events name it as their data source owner.</summary>
    public class GridViewExportHelper<TColumn, TRow>
        where TColumn : ColumnWrapper
        where TRow : RowBaseWrapper
    {
        public GridViewExportHelper(DataViewBase view)
        {
            View = view;
        }

        public DataViewBase View { get; }

        /// <summary>The exported column bound to <paramref name="fieldName"/>, or null.</summary>
        public ColumnWrapper GetColumn(string fieldName)
        {
            var column = View?.Grid?.Columns[fieldName];
            return column == null ? null : new ColumnWrapper(column);
        }
    }
}
