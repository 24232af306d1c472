// Stand-in for the DevExpress suite (DevExpress.Xpf.Charts): written from the callers in src/.
using System.Windows.Controls;

namespace DevExpress.Xpf.Charts
{
    /// <summary>A chart diagram; SeriesTemplate is the series cloned for each value of SeriesDataMember.</summary>
    public abstract class Diagram : Control
    {
        public string SeriesDataMember { get; set; }

        public Series SeriesTemplate { get; set; }
    }

    public abstract class Diagram3D : Diagram
    {
        public bool RuntimeRotation { get; set; }
    }

    public class XYDiagram2D : Diagram
    {
        public AxisX2D AxisX { get; set; }
    }

    public class XYDiagram3D : Diagram3D
    {
        public AxisX3D AxisX { get; set; }
    }

    public class SimpleDiagram2D : Diagram
    {
    }

    public class SimpleDiagram3D : Diagram3D
    {
    }

    public class AxisX2D : Control
    {
        public AxisLabel Label { get; set; }
    }

    public class AxisX3D : Control
    {
        public AxisLabel Label { get; set; }
    }

    public class AxisLabel : Control
    {
        public bool Staggered { get; set; }

        public bool Visible { get; set; } = true;
    }
}
