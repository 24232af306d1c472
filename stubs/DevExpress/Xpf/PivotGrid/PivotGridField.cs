// Stand-in for the DevExpress suite (DevExpress.Xpf.PivotGrid): written from the callers in src/.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.PivotGrid
{
    /// <summary>
    /// No ColumnArea in this stub, unlike DevExpress. GetPrintLines sorts fields by this enum's
    /// order, so row fields print first and filter fields last.
    /// </summary>
    public enum FieldArea
    {
        RowArea,
        DataArea,
        FilterArea
    }

    public enum FieldUnboundColumnType
    {
        Bound,
        Integer,
        String,
        Boolean,
        Object
    }

    public enum FieldUnboundExpressionMode
    {
        Default,
        DataSource
    }

    public enum FieldGroupInterval
    {
        /// <summary>
        /// Only Default here, while DevExpress also offers date and numeric group intervals.
        /// </summary>
        Default
    }

    public enum FieldListAllowedLayouts
    {
        All
    }

    public enum FieldListStyle
    {
        Excel2007
    }

    /// <summary>The values a field's filter lets through; empty means no filter.</summary>
    public class PivotGridFieldFilterValues
    {
        /// <summary>
        /// Always empty in this stub, so IsEmpty is always true; in DevExpress it holds the field's
        /// filter values.
        /// </summary>
        public object[] ValuesIncluded { get; } = new object[0];

        public int Count
        {
            get { return ValuesIncluded.Length; }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }
    }

    public class PivotGridField : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(PivotGridField));
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(PivotGridField));
        public static readonly DependencyProperty AreaProperty =
            DependencyProperty.Register("Area", typeof(FieldArea), typeof(PivotGridField), new PropertyMetadata(FieldArea.FilterArea));
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(PivotGridField), new PropertyMetadata(true));
        public static readonly DependencyProperty UnboundTypeProperty =
            DependencyProperty.Register("UnboundType", typeof(FieldUnboundColumnType), typeof(PivotGridField));
        public static readonly DependencyProperty UnboundExpressionProperty =
            DependencyProperty.Register("UnboundExpression", typeof(string), typeof(PivotGridField));
        public static readonly DependencyProperty UnboundExpressionModeProperty =
            DependencyProperty.Register("UnboundExpressionMode", typeof(FieldUnboundExpressionMode), typeof(PivotGridField));
        public static readonly DependencyProperty GroupIntervalProperty =
            DependencyProperty.Register("GroupInterval", typeof(FieldGroupInterval), typeof(PivotGridField));

        public PivotGridField()
        {
            FilterValues = new PivotGridFieldFilterValues();
        }

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public FieldArea Area
        {
            get { return (FieldArea)GetValue(AreaProperty); }
            set { SetValue(AreaProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public FieldUnboundColumnType UnboundType
        {
            get { return (FieldUnboundColumnType)GetValue(UnboundTypeProperty); }
            set { SetValue(UnboundTypeProperty, value); }
        }

        public string UnboundExpression
        {
            get { return (string)GetValue(UnboundExpressionProperty); }
            set { SetValue(UnboundExpressionProperty, value); }
        }

        public FieldUnboundExpressionMode UnboundExpressionMode
        {
            get { return (FieldUnboundExpressionMode)GetValue(UnboundExpressionModeProperty); }
            set { SetValue(UnboundExpressionModeProperty, value); }
        }

        public bool AllowUnboundExpressionEditor { get; set; }

        public FieldGroupInterval GroupInterval
        {
            get { return (FieldGroupInterval)GetValue(GroupIntervalProperty); }
            set { SetValue(GroupIntervalProperty, value); }
        }

        public PivotGridFieldFilterValues FilterValues { get; }
    }

    public class PivotGridFieldCollection : ObservableCollection<PivotGridField>
    {
    }

    public delegate void PivotCustomFieldDataEventHandler(object sender, PivotCustomFieldDataEventArgs e);

    /// <summary>Asks the value of an unbound field for one row of the data source.</summary>
    public class PivotCustomFieldDataEventArgs : EventArgs
    {
        public PivotCustomFieldDataEventArgs(PivotGridField field, int listSourceRowIndex)
        {
            Field = field;
            ListSourceRowIndex = listSourceRowIndex;
        }

        public PivotGridField Field { get; }

        public int ListSourceRowIndex { get; }

        public object Value { get; set; }
    }
}
