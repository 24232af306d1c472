// Stand-in for the DevExpress suite (DevExpress.Export): written from the callers in src/.
using System;

namespace DevExpress.Export
{
    public enum ExportType
    {
        Default,
        WYSIWYG
    }

    public enum SheetAreaType
    {
        Header,
        DataArea
    }

    /// <summary>Lets a handler change the value written to one exported cell.</summary>
    public class CustomizeCellEventArgs : EventArgs
    {
        public CustomizeCellEventArgs(object dataSourceOwner, string columnFieldName, SheetAreaType areaType, object value)
        {
            DataSourceOwner = dataSourceOwner;
            ColumnFieldName = columnFieldName;
            AreaType = areaType;
            Value = value;
        }

        public object DataSourceOwner { get; }

        public string ColumnFieldName { get; }

        public SheetAreaType AreaType { get; }

        public object Value { get; set; }

        public bool Handled { get; set; }
    }
}
