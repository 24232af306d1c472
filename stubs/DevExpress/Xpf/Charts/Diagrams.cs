// Stand-in for the DevExpress suite (DevExpress.Xpf.Charts): written from the callers in src/.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    /// <summary>A chart diagram; SeriesTemplate is the series cloned for each value of SeriesDataMember.</summary>
    public abstract class Diagram : Control
    {
        public static readonly DependencyProperty SeriesDataMemberProperty =
            DependencyProperty.Register("SeriesDataMember", typeof(string), typeof(Diagram));
        public static readonly DependencyProperty SeriesTemplateProperty =
            DependencyProperty.Register("SeriesTemplate", typeof(Series), typeof(Diagram));

        public string SeriesDataMember
        {
            get { return (string)GetValue(SeriesDataMemberProperty); }
            set { SetValue(SeriesDataMemberProperty, value); }
        }

        public Series SeriesTemplate
        {
            get { return (Series)GetValue(SeriesTemplateProperty); }
            set { SetValue(SeriesTemplateProperty, value); }
        }
    }

    public abstract class Diagram3D : Diagram
    {
        public static readonly DependencyProperty RuntimeRotationProperty =
            DependencyProperty.Register("RuntimeRotation", typeof(bool), typeof(Diagram3D));

        public bool RuntimeRotation
        {
            get { return (bool)GetValue(RuntimeRotationProperty); }
            set { SetValue(RuntimeRotationProperty, value); }
        }
    }

    public class XYDiagram2D : Diagram
    {
        public static readonly DependencyProperty AxisXProperty =
            DependencyProperty.Register("AxisX", typeof(AxisX2D), typeof(XYDiagram2D));

        public AxisX2D AxisX
        {
            get { return (AxisX2D)GetValue(AxisXProperty); }
            set { SetValue(AxisXProperty, value); }
        }
    }

    public class XYDiagram3D : Diagram3D
    {
        public static readonly DependencyProperty AxisXProperty =
            DependencyProperty.Register("AxisX", typeof(AxisX3D), typeof(XYDiagram3D));

        public AxisX3D AxisX
        {
            get { return (AxisX3D)GetValue(AxisXProperty); }
            set { SetValue(AxisXProperty, value); }
        }
    }

    public class SimpleDiagram2D : Diagram
    {
    }

    public class SimpleDiagram3D : Diagram3D
    {
    }

    public class AxisX2D : Control
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(AxisLabel), typeof(AxisX2D));

        public AxisLabel Label
        {
            get { return (AxisLabel)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }

    public class AxisX3D : Control
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(AxisLabel), typeof(AxisX3D));

        public AxisLabel Label
        {
            get { return (AxisLabel)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }

    public class AxisLabel : Control
    {
        public static readonly DependencyProperty StaggeredProperty =
            DependencyProperty.Register("Staggered", typeof(bool), typeof(AxisLabel));
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(AxisLabel), new PropertyMetadata(true));

        public bool Staggered
        {
            get { return (bool)GetValue(StaggeredProperty); }
            set { SetValue(StaggeredProperty, value); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
    }
}
