// Stand-in for Xamarin.Forms.Maps: a map view with pins and a visible region, described as text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }

    public enum PinType { Place }

    public struct Position
    {
        /// <summary>
        /// Stores both values as given, whereas Xamarin.Forms clamps latitude to -90..90 and
        /// longitude to -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.######}, {1:0.######})", Latitude, Longitude);
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        const double KilometersPerDegree = 111.32;

        /// <summary>
        /// Spans are kept unclamped here, whereas Xamarin.Forms caps the latitude span at 90 and
        /// the longitude span at 180 degrees.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        // The span is twice the radius, in degrees of latitude, and of longitude at the centre's latitude.
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
            var longitudeDegrees = 2 * radius.Kilometers / (KilometersPerDegree * Math.Cos(center.Latitude * Math.PI / 180));
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "centre {0}, {1:0.####}° x {2:0.####}°", Center, LatitudeDegrees, LongitudeDegrees);
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        MapSpan visibleRegion;

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set
            {
                visibleRegion = value;
                OnPropertyChanged(nameof(VisibleRegion));
            }
        }

        /// <summary>
        /// Sets VisibleRegion at once and raises its change. In Xamarin.Forms the visible region is
        /// updated later by the platform's map, once it has moved.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;

        // One line for the map type, one per pin, one for the visible region.
        public override string ToString()
        {
            var text = new StringBuilder("Carte (" + MapType + ")");
            foreach (var pin in Pins)
                text.Append("\n  Repère : " + pin.Label + " " + pin.Position);
            text.Append("\n  Région : " + (VisibleRegion?.ToString() ?? "(aucune)"));
            return text.ToString();
        }
    }
}
