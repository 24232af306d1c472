// Stand-in for the DevExpress suite (DevExpress.Xpf.Charts): written from the callers in src/.
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    public interface ISupportTransparency
    {
        double Transparency { get; set; }
    }

    public abstract class Series : Control
    {
        public string ArgumentDataMember { get; set; }

        public string ValueDataMember { get; set; }

        public SeriesLabel Label { get; set; }

        public bool LabelsVisibility { get; set; }

        public string LegendTextPattern { get; set; }
    }

    /// <summary>A series drawn as filled shapes, whose fill can be made see-through.</summary>
    public abstract class FilledSeries : Series, ISupportTransparency
    {
        /// <summary>
        /// In this stub the value is only stored and draws nothing. In DevExpress it makes the
        /// series fill see-through.
        /// </summary>
        public double Transparency { get; set; }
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
