// Stand-in for the DevExpress suite (DevExpress.Xpf.Charts): written from the callers in src/.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    public interface ISupportTransparency
    {
        double Transparency { get; set; }
    }

    public abstract class Series : Control
    {
        public static readonly DependencyProperty ArgumentDataMemberProperty =
            DependencyProperty.Register("ArgumentDataMember", typeof(string), typeof(Series));
        public static readonly DependencyProperty ValueDataMemberProperty =
            DependencyProperty.Register("ValueDataMember", typeof(string), typeof(Series));
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(SeriesLabel), typeof(Series));
        public static readonly DependencyProperty LabelsVisibilityProperty =
            DependencyProperty.Register("LabelsVisibility", typeof(bool), typeof(Series));
        public static readonly DependencyProperty LegendTextPatternProperty =
            DependencyProperty.Register("LegendTextPattern", typeof(string), typeof(Series));

        public string ArgumentDataMember
        {
            get { return (string)GetValue(ArgumentDataMemberProperty); }
            set { SetValue(ArgumentDataMemberProperty, value); }
        }

        public string ValueDataMember
        {
            get { return (string)GetValue(ValueDataMemberProperty); }
            set { SetValue(ValueDataMemberProperty, value); }
        }

        public SeriesLabel Label
        {
            get { return (SeriesLabel)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public bool LabelsVisibility
        {
            get { return (bool)GetValue(LabelsVisibilityProperty); }
            set { SetValue(LabelsVisibilityProperty, value); }
        }

        public string LegendTextPattern
        {
            get { return (string)GetValue(LegendTextPatternProperty); }
            set { SetValue(LegendTextPatternProperty, value); }
        }
    }

    /// <summary>A series drawn as filled shapes, whose fill can be made see-through.</summary>
    public abstract class FilledSeries : Series, ISupportTransparency
    {
        public static readonly DependencyProperty TransparencyProperty =
            DependencyProperty.Register("Transparency", typeof(double), typeof(FilledSeries));

        public double Transparency
        {
            get { return (double)GetValue(TransparencyProperty); }
            set { SetValue(TransparencyProperty, value); }
        }
    }

    public class SeriesLabel : Control
    {
    }

    public class AreaSeries2D : FilledSeries
    {
    }

    public class AreaStackedSeries2D : AreaSeries2D
    {
    }

    public class AreaFullStackedSeries2D : AreaStackedSeries2D
    {
    }

    public class BarStackedSeries2D : FilledSeries
    {
    }

    public class BarFullStackedSeries2D : BarStackedSeries2D
    {
    }

    public class BarSideBySideSeries2D : FilledSeries
    {
    }

    public class LineSeries2D : Series
    {
    }

    public class PointSeries2D : Series
    {
    }

    public class PieSeries2D : FilledSeries
    {
    }

    public class AreaSeries3D : FilledSeries
    {
    }

    public class AreaStackedSeries3D : AreaSeries3D
    {
    }

    public class AreaFullStackedSeries3D : AreaStackedSeries3D
    {
    }

    public class BarSeries3D : FilledSeries
    {
    }

    public class PointSeries3D : Series
    {
    }

    public class PieSeries3D : FilledSeries
    {
    }
}
