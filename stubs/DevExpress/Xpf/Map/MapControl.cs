// Stand-in for the DevExpress suite (DevExpress.Xpf.Map): written from the callers in src/.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Map
{
    /// <summary>A latitude/longitude pair; two points are equal when both coordinates are.</summary>
    public struct GeoPoint : IEquatable<GeoPoint>
    {
        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(GeoPoint other)
        {
            return Latitude == other.Latitude && Longitude == other.Longitude;
        }

        public override bool Equals(object obj)
        {
            return obj is GeoPoint && Equals((GeoPoint)obj);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }
    }

    /// <summary>Holds its layers; it draws no map.</summary>
    [ContentProperty("Layers")]
    public class MapControl : Control
    {
        public MapControl()
        {
            Layers = new ObservableCollection<LayerBase>();
        }

        public ObservableCollection<LayerBase> Layers { get; }
    }

    public abstract class LayerBase : Control
    {
    }

    public class ImageLayer : LayerBase
    {
        public OpenStreetMapDataProvider DataProvider { get; set; }
    }

    public class VectorLayer : LayerBase
    {
        public MapItemStorage Data { get; set; }
    }

    public class MapWebRequestEventArgs : EventArgs
    {
        public string Referer { get; set; }

        public string UserAgent { get; set; }
    }

    /// <summary>Tile source; WebRequest would be raised for each tile request, and the stand-in requests none.</summary>
    public class OpenStreetMapDataProvider : DependencyObject
    {
        public event EventHandler<MapWebRequestEventArgs> WebRequest;
    }

    public class MapItemStorage : DependencyObject
    {
        public MapItemStorage()
        {
            Items = new ObservableCollection<MapItem>();
        }

        public ObservableCollection<MapItem> Items { get; }
    }

    public class ShapeTitleOptions : DependencyObject
    {
    }

    public abstract class MapItem : Control
    {
    }

    public class MapDot : MapItem
    {
        public GeoPoint Location { get; set; }

        public Brush Fill { get; set; }

        public double Size { get; set; }

        public ShapeTitleOptions TitleOptions { get; set; }
    }
}
