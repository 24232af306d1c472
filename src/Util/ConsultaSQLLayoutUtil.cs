/*
 * Packs a pivot grid's layout, the unbound fields the user added by hand, and chart settings into
 * one string, and unpacks it again; it also saves plain grid layouts. CreatePivotLayout saves the
 * pivot layout and appends two XML sections, each after a line break and the separator.
 * LoadPivotLayout splits on that separator and restores the parts in order: manual fields first,
 * then the pivot layout, then the chart settings, which it returns. Hand-added fields are
 * recognized in both directions only by the tag constant in their Tag. ShowChart calls
 * LoadPivotLayout with no grid so that only the chart part is read.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using MileLio.Commons.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace MileLio.Commons.UI.Util
{
    public static class ConsultaSQLLayoutUtil
    {
        /// <summary>
        /// Marks the boundaries between the three sections. If this text appeared inside a
        /// section's own XML, the split would not give exactly three parts, and the manual-field
        /// and chart sections would be ignored.
        /// </summary>
        private const string END_LAYOUT_SEPARATOR = "<END LAYOUT>";
        /// <summary>
        /// Tag value for hand-added unbound fields or columns; it is set on load and matched when
        /// saving and removing.
        /// </summary>
        public const string MANUAL_ADD_UNBOUND_TEXT = "MANUAL_ADD_UNBOUND";

        /// <summary>
        /// Removes every field tagged as hand-added, so that a later load can re-add them from the
        /// layout without duplicates. ToList builds a copy first, so the field collection is not
        /// changed while it is being enumerated. EndUpdate sits in finally so the batch is closed
        /// even if a removal throws.
        /// </summary>
        private static void RemoveManualUnboundFields(PivotGridControl PivotData)
        {
            try
            {
                PivotData.BeginUpdate();
                var ManualAddUnboundFields = PivotData.Fields.Where(x => MANUAL_ADD_UNBOUND_TEXT.Equals((string)x.Tag)).ToList();
                ManualAddUnboundFields.ForEach(x => PivotData.Fields.Remove(x));
            }
            finally
            {
                PivotData.EndUpdate();
            }
        }

        /// <summary>
        /// Restores the grid from a string made by CreatePivotLayout and returns its chart
        /// settings, or null when the string is blank or has no chart section. With a null grid,
        /// only the chart section is parsed.
        /// </summary>
        public static ChartConfigData LoadPivotLayout(string mainViewLayout, PivotGridControl PivotData)
        {
            if (PivotData != null)
            {
                GridControlHelper.SetAutoFieldNames(PivotData);
                RemoveManualUnboundFields(PivotData);
            }

            ChartConfigData chartConfig = null;

            if (!mainViewLayout.IsNullOrWhiteSpace())
            {
                // Example: with no manual fields, the saved text is pivotXml, a line break, the
                // separator, a line break, the separator, then chartXml. The middle part is a line
                // break, which is not empty, so it survives RemoveEmptyEntries and the split still
                // gives three parts. Any other count keeps only the first part, as the pivot
                // layout.
                string[] layoutParts = mainViewLayout.Split(new string[] { END_LAYOUT_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                string layout = layoutParts[0];
                string layout_manualfields = layoutParts.Length == 3 ? layoutParts[1] : null;
                string layout_chart = layoutParts.Length == 3 ? layoutParts[2] : null;

                if (PivotData != null)
                {
                    try
                    {
                        PivotData.BeginUpdate();

                        //HAY QUE RESTAURAR CAMPOS CREADOS COMO UNBOUND POR EL USER
                        List<PivotGridFieldData> ManualAddUnboundFields = new List<PivotGridFieldData>();
                        // With no manual section the list stays empty, so the Name matching after
                        // the restore re-tags nothing.
                        if (!layout_manualfields.IsNullOrWhiteSpace())
                        {
                            XmlSerializer xmlSerial = new XmlSerializer(typeof(List<PivotGridFieldData>));
                            MemoryStream mslay = new MemoryStream(UTF8Encoding.UTF8.GetBytes(layout_manualfields));
                            mslay.Position = 0;
                            ManualAddUnboundFields = (List<PivotGridFieldData>)xmlSerial.Deserialize(mslay);
                            mslay.Close();

                            // Only FieldName, GroupInterval and Caption are copied here; the saved
                            // Name is used later to find these fields again after the layout is
                            // restored.
                            ManualAddUnboundFields.ForEach(x => PivotData.Fields.Add(new PivotGridField() { FieldName = x.FieldName, GroupInterval = x.GroupInterval, Caption = x.Caption, Tag = MANUAL_ADD_UNBOUND_TEXT}));
                        }


                        //HAY QUE SETEAR LOS ALIAS PARA NUNBOUND AUTOMATICOS ANTES DE HACER EL RESTORE
                        GridControlHelper.SetAutoFieldNames(PivotData);

                        if (!layout.IsNullOrWhiteSpace())
                        {
                            MemoryStream ms = new MemoryStream(UTF8Encoding.UTF8.GetBytes(layout));
                            ms.Position = 0;
                            PivotData.RestoreLayoutFromStream(ms);
                            ms.Close();

                            foreach (PivotGridField field in PivotData.Fields)
                            {
                                // Sets the hand-added tag again on every field whose Name equals a
                                // saved entry's Name, so a later CreatePivotLayout still writes
                                // them as manual fields.
                                if (ManualAddUnboundFields.Where(x => x.Name.Equals(field.Name)).Any())
                                    field.Tag = MANUAL_ADD_UNBOUND_TEXT;

                                //COLUMNAS SIN FILTRO VALUES ESTAN OCULTAS PARA IMPRIMIR, SE SETEA FALSE EN EL RESTORE
                                //y tambien deben quedar invisibles para hay que restaurar valores
                                if (field.Area == FieldArea.FilterArea && field.FilterValues.Count == 0)
                                    field.Visible = false;                                    
                            }
                            
                            // These are set after the restore, so they override whatever the saved
                            // layout contained.
                            PivotData.FieldListAllowedLayouts = FieldListAllowedLayouts.All;
                            PivotData.FieldListStyle = FieldListStyle.Excel2007;
                            PivotData.PrintUnusedFilterFields = false;


                            //CAMBIO EL NOMBRE DEL ALIAS PARA QUE NO SE SUPERONE NUNCA, EN EL RESTORE SE CREAN X... Y 
                            //PUEDEN SUPERPONERSE
                            GridControlHelper.SetAutoFieldNames(PivotData);
                        }

                    }
                    finally
                    {
                        PivotData.EndUpdate();
                    }
                }


                // The chart section is parsed whether or not a grid was given, which is what
                // allows ShowChart to pass null.
                if (!layout_chart.IsNullOrWhiteSpace())
                {
                    XmlSerializer xmlSerial = new XmlSerializer(typeof(ChartConfigData));
                    MemoryStream ms = new MemoryStream(UTF8Encoding.UTF8.GetBytes(layout_chart));
                    ms.Position = 0;
                    chartConfig = (ChartConfigData)xmlSerial.Deserialize(ms);
                    ms.Close();
                }

                return chartConfig;
            }

            // Blank input returns null; a given grid has only had its field names refreshed and
            // its hand-added fields removed.
            return null;
        }

        /// <summary>
        /// Returns null when no field carries the tag, so CreatePivotLayout appends nothing between
        /// the two separators.
        /// </summary>
        private static string CreateManualFieldsLayout(PivotGridControl PivotData)
        {
            string layout_manaulfields = null;
            List<PivotGridFieldData> ManualAddUnboundFields = PivotData.Fields.Where(x => (string)x.Tag == MANUAL_ADD_UNBOUND_TEXT).Select(x => new PivotGridFieldData(x)).ToList();
            if (ManualAddUnboundFields.Any())
            {
                XmlSerializer xmlSerial = new XmlSerializer(typeof(List<PivotGridFieldData>));
                MemoryStream ms = new MemoryStream();
                xmlSerial.Serialize(ms, ManualAddUnboundFields);
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);
                layout_manaulfields = sr.ReadToEnd();
            }
            return layout_manaulfields;
        }

        private static string CreateChartLayout(ChartConfigData chartConfig)
        {
            string layout_chart = null;            
            XmlSerializer xmlSerial = new XmlSerializer(typeof(ChartConfigData));
            MemoryStream ms = new MemoryStream();
            xmlSerial.Serialize(ms, chartConfig);
            ms.Position = 0;
            StreamReader sr = new StreamReader(ms);
            layout_chart = sr.ReadToEnd();            
            return layout_chart;
        }

        /// <summary>
        /// Refreshes field names before saving, then appends the manual-field and chart sections in
        /// the order LoadPivotLayout reads them.
        /// </summary>
        public static string CreatePivotLayout(PivotGridControl PivotData, ChartConfigData chartConfig)
        {
            GridControlHelper.SetAutoFieldNames(PivotData);

            MemoryStream ms = new MemoryStream();
            PivotData.SaveLayoutToStream(ms);
            ms.Position = 0;
            StreamReader sr = new StreamReader(ms);
            var mainLayout = sr.ReadToEnd();
            ms.Close();

            mainLayout = mainLayout + "\r\n" + END_LAYOUT_SEPARATOR + CreateManualFieldsLayout(PivotData);
            mainLayout = mainLayout + "\r\n" + END_LAYOUT_SEPARATOR + CreateChartLayout(chartConfig);

            return mainLayout;
        }

        public static bool ShowChart(string mainLayout)
        {
            ChartConfigData chartConfig = ConsultaSQLLayoutUtil.LoadPivotLayout(mainLayout, null);
            if (chartConfig == null)
                return false;

            return chartConfig.ShowChart;
        }

        /// <summary>
        /// Removes hidden hand-added columns from the live grid itself, not only from the saved
        /// text, and then saves the layout. The columns are copied with ToList so removing them
        /// does not disturb the loop.
        /// </summary>
        public static string CreateGridLayout(GridControl GridData)
        {
            foreach(var column in GridData.Columns.ToList())
            {
                if (MANUAL_ADD_UNBOUND_TEXT.Equals(column.Tag) && !column.Visible)
                    GridData.Columns.Remove(column);
            }

            string mlayout = "";
            using (MemoryStream ms = new MemoryStream())
            {
                GridData.SaveLayoutToStream(ms);
                ms.Position = 0;
                StreamReader sr = new StreamReader(ms);
                mlayout = sr.ReadToEnd();
                ms.Close();
            }
            return mlayout;
        }
    }

    /// <summary>
    /// Serializable snapshot of a hand-added pivot field; XmlSerializer uses the parameterless
    /// constructor when it reads the list back.
    /// </summary>
    [Serializable]
    public class PivotGridFieldData
    {
        public PivotGridFieldData() { }

        public PivotGridFieldData(PivotGridField field) 
        {
            this.FieldName = field.FieldName;
            this.GroupInterval = field.GroupInterval;
            this.Caption = field.Caption;
            this.Name = field.Name;
        }

        public string FieldName { get; set; }
        public FieldGroupInterval GroupInterval { get; set; }
        public string Caption { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Third section of a pivot layout string, written and read as XML through its public
    /// properties.
    /// </summary>
    [Serializable]
    public class ChartConfigData
    {
        public ChartConfigData() { }

        public string ChartType { get; set; }
        public bool ShowChart { get; set; }
        public bool? ShowPointsLabels { get; set; }
        public bool ChartSelectionOnly { get; set; }
        public bool ChartProvideDataByColumns { get; set; }
        public bool ChartProvideColumnGrandTotals { get; set; }
        public bool ChartProvideRowGrandTotals { get; set; }
    }
}
