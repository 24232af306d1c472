// Stand-in for the DevExpress suite (DevExpress.Data): written from the callers in src/.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        String,
        Boolean,
        Object
    }

    public enum SummaryItemType
    {
        Sum,
        Count
    }

    /// <summary>Lets a handler supply the value of a custom summary item.</summary>
    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(object item, bool isTotalSummary)
        {
            Item = item;
            IsTotalSummary = isTotalSummary;
        }

        public object Item { get; }

        public bool IsTotalSummary { get; }

        public object TotalValue { get; set; }
    }

    /// <summary>A column of a data controller: its name and the type of its values.</summary>
    public class DataColumnInfo
    {
        public DataColumnInfo(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public Type Type { get; }
    }

    public class DataColumnInfoCollection : Collection<DataColumnInfo>
    {
        /// <summary>The column with that name, or null.</summary>
        public DataColumnInfo this[string name]
        {
            get { return this.FirstOrDefault(x => x.Name == name); }
        }
    }
}
