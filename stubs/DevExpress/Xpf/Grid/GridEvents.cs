// Stand-in for the DevExpress WPF suite: the grid's event arguments and handlers.
using System;
using System.Globalization;
using System.Windows;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
    public enum SelectionState
    {
        None,
        Focused,
        Selected,
    }

    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public delegate void FocusedRowHandleChangedEventHandler(object sender, FocusedRowHandleChangedEventArgs e);

    public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);

    public delegate void CustomRowAppearanceEventHandler(object sender, CustomRowAppearanceEventArgs e);

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    /// <summary>
    /// Empty in this stub, so a handler gets no old or new item; the DevExpress class carries both
    /// as OldItem and NewItem.
    /// </summary>
    public class SelectedItemChangedEventArgs : EventArgs
    {
    }

    /// <summary>Asks whether the row at <see cref="ListSourceRowIndex"/> is shown; a handler that decides sets <see cref="Handled"/>.</summary>
    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRowIndex)
        {
            ListSourceRowIndex = listSourceRowIndex;
            Visible = true;
        }

        public int ListSourceRowIndex { get; }

        public bool Visible { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Compares two rows for a column sorted in custom mode; a handler that decides sets <see cref="Result"/> and <see cref="Handled"/>.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the DevExpress class, this stub gives the handler no Value1 or Value2, so the two
        /// compared values must be read from the rows at the two list source indexes.
        /// </summary>
        public CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2)
        {
            Column = column;
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
        }

        public GridColumn Column { get; }

        public int ListSourceRowIndex1 { get; }

        public int ListSourceRowIndex2 { get; }

        public int Result { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>Gets (<see cref="IsGetData"/>) or stores the value of an unbound column for one row.</summary>
    public class GridColumnDataEventArgs : EventArgs
    {
        public GridColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Value = value;
            IsGetData = isGetData;
        }

        public GridColumn Column { get; }

        public int ListSourceRowIndex { get; }

        public object Value { get; set; }

        public bool IsGetData { get; }
    }

    public class CellValueEventArgs : RoutedEventArgs
    {
        public CellValueEventArgs(RoutedEvent routedEvent, object source, int rowHandle, GridColumn column, object row, object value) : base(routedEvent, source)
        {
            RowHandle = rowHandle;
            Column = column;
            Row = row;
            Value = value;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object Row { get; }

        public object Value { get; set; }
    }

    public class CellValueChangedEventArgs : CellValueEventArgs
    {
        public CellValueChangedEventArgs(RoutedEvent routedEvent, object source, int rowHandle, GridColumn column, object row, object value, object oldValue)
            : base(routedEvent, source, rowHandle, column, row, value)
        {
            OldValue = oldValue;
        }

        public object OldValue { get; }
    }

    public class FocusedRowHandleChangedEventArgs : RoutedEventArgs
    {
        public FocusedRowHandleChangedEventArgs(RoutedEvent routedEvent, object source, RowData rowData) : base(routedEvent, source)
        {
            RowData = rowData;
        }

        /// <summary>The newly focused row.</summary>
        public RowData RowData { get; }
    }

    /// <summary>Checks a row; <see cref="ValidationEventArgs.SetError(object)"/> marks it invalid.</summary>
    public class GridRowValidationEventArgs : ValidationEventArgs
    {
        public GridRowValidationEventArgs(RoutedEvent routedEvent, object source, object value, int rowHandle, object row)
            : base(routedEvent, source, value, CultureInfo.CurrentCulture)
        {
            RowHandle = rowHandle;
            Row = row;
        }

        public int RowHandle { get; }

        public object Row { get; }
    }

    /// <summary>Checks the value entered in one cell.</summary>
    public class GridCellValidationEventArgs : GridRowValidationEventArgs
    {
        public GridCellValidationEventArgs(RoutedEvent routedEvent, object source, object value, int rowHandle, object row, GridColumn column)
            : base(routedEvent, source, value, rowHandle, row)
        {
            Column = column;
        }

        public GridColumn Column { get; }
    }

    /// <summary>Lets a handler replace a row's brush (<see cref="Property"/>) with <see cref="Result"/>.</summary>
    public class CustomRowAppearanceEventArgs : RoutedEventArgs
    {
        public CustomRowAppearanceEventArgs(RoutedEvent routedEvent, object source, int rowHandle, SelectionState rowSelectionState,
            DependencyProperty property, object originalValue, object conditionalValue) : base(routedEvent, source)
        {
            RowHandle = rowHandle;
            RowSelectionState = rowSelectionState;
            Property = property;
            OriginalValue = originalValue;
            ConditionalValue = conditionalValue;
            Result = conditionalValue;
        }

        public int RowHandle { get; }

        public SelectionState RowSelectionState { get; }

        public DependencyProperty Property { get; }

        public object OriginalValue { get; }

        public object ConditionalValue { get; }

        public object Result { get; set; }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
        public RowDoubleClickEventArgs(RoutedEvent routedEvent, object source, int rowHandle) : base(routedEvent, source)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }
}
