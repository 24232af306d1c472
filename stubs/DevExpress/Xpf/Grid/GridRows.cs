// Stand-in for the DevExpress WPF suite: row descriptions (row data, cell data), sort descriptions and the grid's context menu.
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Xpf.Bars;

namespace DevExpress.Xpf.Grid
{
    public enum NewItemRowPosition
    {
        None,
        Top,
        Bottom,
    }

    /// <summary>Wraps a row handle.</summary>
    public class RowHandle
    {
        public RowHandle(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }

    /// <summary>Describes a row of a view: its handle and its item.</summary>
    public class RowTypeDescriptor
    {
        public RowTypeDescriptor(DataViewBase view, int rowHandle)
        {
            View = view;
            RowHandle = new RowHandle(rowHandle);
        }

        public DataViewBase View { get; }

        public RowHandle RowHandle { get; }

        public object Row
        {
            get { return View?.Grid?.GetRow(RowHandle.Value); }
        }
    }

    public class RowData : RowTypeDescriptor
    {
        public RowData(DataViewBase view, int rowHandle) : base(view, rowHandle)
        {
        }
    }

    /// <summary>What a cell template is bound to: the cell's value, its row and the row's descriptor.</summary>
    public class EditGridCellData
    {
        public EditGridCellData(RowTypeDescriptor data, ColumnBase column, object value)
        {
            Data = data;
            Column = column;
            Value = value;
        }

        public RowTypeDescriptor Data { get; }

        public ColumnBase Column { get; }

        public object Row
        {
            get { return Data?.Row; }
        }

        public object Value { get; set; }
    }

    /// <summary>Sorts the grid's rows by <see cref="FieldName"/>.</summary>
    public class GridSortInfo
    {
        public GridSortInfo(string fieldName, ListSortDirection sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder;
        }

        public string FieldName { get; }

        public ListSortDirection SortOrder { get; }
    }

    public class GridSortInfoCollection : ObservableCollection<GridSortInfo>
    {
    }

    /// <summary>What a grid context menu was opened on.</summary>
    public abstract class GridMenuInfo
    {
    }

    public class GridCellMenuInfo : GridMenuInfo
    {
        public GridCellMenuInfo(RowData row, ColumnBase column)
        {
            Row = row;
            Column = column;
        }

        public RowData Row { get; }

        public ColumnBase Column { get; }
    }

    /// <summary>The context menu of a view; <see cref="MenuInfo"/> is null while it is not open, which is always in the stand-in.</summary>
    public class GridPopupMenu : PopupMenu
    {
        public GridMenuInfo MenuInfo { get; internal set; }
    }
}
