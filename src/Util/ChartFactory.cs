/*
 * Builds DevExpress chart diagrams from a chosen series type and fills a combo box with the series
 * types a user can choose from. SeriesTypes and DiagramTypes are parallel arrays of 15 entries,
 * where index i gives the diagram class that hosts series type i. InitComboBox lists the type
 * names, optionally filtered by diagram class. GenerateDiagram turns the Type stored in a selected
 * item's Tag into a configured diagram whose series template is bound to the data fields Series,
 * Arguments and Values.
 */
namespace MileLio.Commons.UI.Util
{
	using DevExpress.Xpf.Charts;
	using DevExpress.Xpf.Editors;
	using System;
	using System.Collections.Generic;

    public static class ChartFactory
    {
        static readonly Type XYDiagram2DType = typeof(XYDiagram2D);
        static readonly Type XYDiagram3DType = typeof(XYDiagram3D);
        static readonly Type SimpleDiagram2DType = typeof(SimpleDiagram2D);
        static readonly Type SimpleDiagram3DType = typeof(SimpleDiagram3D);

        public static readonly Type DefaultSeriesType = typeof(LineSeries2D);

        /// <summary>
        /// Order matters: each entry must stay at the same index as its diagram in DiagramTypes.
        /// For example, PieSeries2D at index 13 pairs with SimpleDiagram2D.
        /// </summary>
        public static readonly Type[] SeriesTypes = new Type[] {
                        ////////// 2D Types
				typeof(AreaFullStackedSeries2D), typeof(AreaSeries2D), typeof(AreaStackedSeries2D),
				typeof(BarFullStackedSeries2D), typeof(BarStackedSeries2D), typeof(LineSeries2D),
				typeof(PointSeries2D), typeof(BarSideBySideSeries2D),
             	   ////////// 3D Types
				typeof(AreaSeries3D), typeof(AreaStackedSeries3D), typeof(AreaFullStackedSeries3D),
				typeof(BarSeries3D), typeof(PointSeries3D), typeof(PieSeries2D), typeof(PieSeries3D)
			};
        public static readonly Type[] DiagramTypes = new Type[] {
                        ////////// 2D Types
				XYDiagram2DType, XYDiagram2DType, XYDiagram2DType, XYDiagram2DType,
				XYDiagram2DType, XYDiagram2DType, XYDiagram2DType,
				XYDiagram2DType, 
                        ////////// 3D Types
				XYDiagram3DType, XYDiagram3DType, XYDiagram3DType, XYDiagram3DType,
				XYDiagram3DType, SimpleDiagram2DType, SimpleDiagram3DType
			};

        /// <summary>
        /// An item whose Content is not a string sorts before the other item, whichever one that
        /// is.
        /// </summary>
        public static int CompareComboItemsByStringContent(ComboBoxEditItem first, ComboBoxEditItem second)
        {
            string firstStr = first.Content as string;
            if (firstStr == null) return -1;
            string secondStr = second.Content as string;
            return firstStr.CompareTo(secondStr);
        }
        public static void InitComboBox(ComboBoxEdit comboBox, Type[] diagramFilter)
        {
            List<ComboBoxEditItem> items = new List<ComboBoxEditItem>();
            ComboBoxEditItem item;
            ComboBoxEditItem defaultItem = null;
            for (int i = 0; i < SeriesTypes.Length; i++)
            {
                // A null filter admits all 15 types. With a filter of { XYDiagram3D }, only the
                // five XY 3D series are listed, and since LineSeries2D is then missing,
                // SelectedItem ends up null.
                if (diagramFilter != null && Array.IndexOf(diagramFilter, DiagramTypes[i]) < 0) continue;
                item = new ComboBoxEditItem();
                item.Content = SeriesTypes[i].Name;
                item.Tag = SeriesTypes[i];
                items.Add(item);

                if (SeriesTypes[i] == DefaultSeriesType) defaultItem = item;
            }
            // Sorts by type name, so the list is alphabetical and does not follow the array order.
            items.Sort(CompareComboItemsByStringContent);
            comboBox.Items.AddRange(items.ToArray());
            comboBox.SelectedItem = defaultItem;
        }


        /// <summary>
        /// seriesType must be one of SeriesTypes; otherwise IndexOf returns -1 and the lookup in
        /// CreateDiagramBySeriesType throws. A null showPointsLabels hides the labels.
        /// </summary>
        public static Diagram GenerateDiagram(Type seriesType, bool? showPointsLabels)
        {
            Series series = CreateSeriesInstance(seriesType);
            Diagram diagram = CreateDiagramBySeriesType(seriesType);
            if ((diagram is XYDiagram2D)) PrepareXYDiagram2D(diagram as XYDiagram2D);
            if ((diagram is XYDiagram3D)) PrepareXYDiagram3D(diagram as XYDiagram3D);
            // Every 3D diagram lets the user rotate it at run time.
            if ((diagram is Diagram3D)) (diagram as Diagram3D).RuntimeRotation = true;
            diagram.SeriesDataMember = "Series";
            series.ArgumentDataMember = "Arguments";
            series.ValueDataMember = "Values";
            if (series.Label == null)
                series.Label = new SeriesLabel();
            series.LabelsVisibility = showPointsLabels.GetValueOrDefault();
            // Legend entries show the argument, then the value with two decimals.
            series.LegendTextPattern = "{A} - {V:n2}";
            diagram.SeriesTemplate = series;
            return diagram;
        }
        /// <summary>
        /// Staggers the X-axis labels so that neighbouring labels do not overlap.
        /// </summary>
        static void PrepareXYDiagram2D(XYDiagram2D diagram)
        {
            if (diagram == null) return;
            diagram.AxisX = new AxisX2D();
            diagram.AxisX.Label = new AxisLabel();
            diagram.AxisX.Label.Staggered = true;
        }
        static void PrepareXYDiagram3D(XYDiagram3D diagram)
        {
            if (diagram == null) return;
            diagram.AxisX = new AxisX3D();
            diagram.AxisX.Label = new AxisLabel();
            diagram.AxisX.Label.Visible = false;
        }
        public static Series CreateSeriesInstance(Type seriesType)
        {
            Series series = (Series)Activator.CreateInstance(seriesType);
            ISupportTransparency supportTransparencySeries = series as ISupportTransparency;
            if (supportTransparencySeries != null)
            {
                // Area series get 0.4 transparency so the series drawn behind them stay visible;
                // all other series are fully opaque.
                if ((series is AreaSeries2D) || (series is AreaSeries3D))
                    supportTransparencySeries.Transparency = 0.4;
                else supportTransparencySeries.Transparency = 0;
            }
            return series;
        }

        static Diagram CreateDiagramBySeriesType(Type seriesType)
        {
            return (Diagram)Activator.CreateInstance(DiagramTypes[Array.IndexOf(SeriesTypes, seriesType)]);
        }
    }
}
