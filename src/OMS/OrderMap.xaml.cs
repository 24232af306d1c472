/*
 * Displays a list of map dots on a map whose tiles come from OpenStreetMap. The constructor taking
 * dots stores them before building the view, then adds each one to the map's item storage with a
 * shared title style. The other constructor leaves the map empty.
 */
using DevExpress.Xpf.Map;
using MileLio.Commons.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MileLio.Commons.UI.OMS
{
    public partial class OrderMap : MileLio.Commons.UI.BaseWindows.CasoUso
	{
        private List<MapDot> MapData { get; set; } 

        public OrderMap(IIPointApp app) : base(app)
		{
            InitializeComponent();
        }

        public OrderMap(IIPointApp app, List<MapDot> mapDataDots) : base(app)
        {
            // MapData must be set before RefreshMapDots runs, because that method iterates it; the
            // single-argument constructor leaves it null and never calls it.
            MapData = mapDataDots;
            InitializeComponent();
            RefreshMapDots(); 
        }

        private void OpenStreetMapDataProvider_WebRequest(object sender, MapWebRequestEventArgs e)
        {
            e.Referer = "https://www.openstreetmap.org/";
            e.UserAgent = "My OSM map application";
        }

        private void RefreshMapDots()
        {
            foreach (var dot in MapData)
            {
                // TryFindResource returns null when no titleOptions resource is found, so the dot
                // then gets no title options.
                dot.TitleOptions = TryFindResource("titleOptions") as ShapeTitleOptions;
                MapItemStorage.Items.Add(dot);
            }
        }
    }

    // The IValueConverter requires 2 methods to be defined.
    public class ColorToSolidColorBrushValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
