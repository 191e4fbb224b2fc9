/*
 * Map page that loads a trip's prestations and pins each one that has usable GPS text. It then
 * frames the view around them, or around one fixed default pin when there are none. Below the map
 * sit a zoom slider and three buttons that switch the map type. The latitude and longitude lists
 * and compteur are filled in the constructor's loop before PositionMap reads them, so that order
 * must hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Alvaren.Models
{
    public class Carte : ContentPage
    {
       /// <summary>
       /// Parallel lists: entry i of latitude and entry i of longitude belong to the same pinned
       /// prestation, and compteur equals their length.
       /// </summary>
       private Map map;
       public List<Prestation> list;
       public int compteur;
       private List<double> latitude = new List<double>();
       private List<double> longitude = new List<double>();
       /// <summary>
       /// The optional filtre predicate narrows the trip's prestations before pinning; null keeps
       /// them all.
       /// </summary>
       public Carte(int idVoyage, Func<Prestation, bool> filtre = null)
        {
            map = new Map
            {
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The null check covers only the task object; Result then blocks the constructor until
            // the database query finishes.
            var tache = App.Database.GetPrestsVoyageAsync(idVoyage);
            if (tache != null)
            {
                list = tache.Result;
                if (filtre != null) list = list.Where(filtre).ToList();
                compteur = 0;          
                foreach (var prestation in list)
                {

                    // A coordinate counts only when neither value is null, the literal text "NULL"
                    // or empty; anything else goes to Double.Parse.
                    if (prestation.IFD_GPS_Lat != null && prestation.IFD_GPS_Long != null && prestation.IFD_GPS_Lat != "NULL" && prestation.IFD_GPS_Long != "NULL" && prestation.IFD_GPS_Lat != "" && prestation.IFD_GPS_Long != "")
                    {
                        compteur++;
                        // English UI parses with the current culture, other languages with the
                        // invariant culture, so text such as "12.5" is read with a dot as the
                        // decimal separator.
                        if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "en")
                        {
                            Double lat2 = Double.Parse(prestation.IFD_GPS_Lat);
                            latitude.Add(lat2);
                            Double long2 = Double.Parse(prestation.IFD_GPS_Long);
                            longitude.Add(long2);
                            Position position = new Position(lat2, long2);
                            var pin = new Pin
                            {
                                Type = PinType.Place,
                                Position = position,
                                Label = prestation.IFD_PrestaTitre
                            };
                            map.Pins.Add(pin);
                        }
                        else
                        {
                            Double lat2 = Double.Parse(prestation.IFD_GPS_Lat, System.Globalization.CultureInfo.InvariantCulture);
                            latitude.Add(lat2);
                            Double long2 = Double.Parse(prestation.IFD_GPS_Long, System.Globalization.CultureInfo.InvariantCulture);
                            longitude.Add(long2);

                            Position position = new Position(lat2, long2);
                            var pin = new Pin
                            {
                               Type = PinType.Place,
                               Position = position,
                               Label = prestation.IFD_PrestaTitre
                            };
                            map.Pins.Add(pin);
                        }
                    }
                }
                // PositionMap runs only with at least one pin, so its Average, Max and Min calls
                // never see empty lists.
                if (compteur > 0)
                {
                    PositionMap();
                }
                else
                {
                    // Without any usable coordinate, the map centres on a fixed position with a
                    // 3-mile radius and shows a single pin there.
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(49.141166, -0.330746), Distance.FromMiles(3)));
                    Position position = new Position(49.141166, -0.330746);
                    var pin = new Pin
                    {
                        Type = PinType.Place,
                        Position = position,
                        Label = "Raltarex"
                    };
                    map.Pins.Add(pin);

                }

            }
            else
            {
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(49.141166, -0.330746), Distance.FromMiles(3)));
                Position position = new Position(49.141166, -0.330746);
                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = "Raltarex"
                };
                map.Pins.Add(pin);
            }

            // Slider runs from 1 to 18 and starts at 1, the widest view.
            var slider = new Slider(1, 18, 1);
            slider.ValueChanged += (object sender, ValueChangedEventArgs e) =>
            {
                    var zoomLevel = e.NewValue; // between 1 and 18
                    // Each slider step halves the span, for example zoom 10 gives 360 / 1024 ≈
                    // 0.35 degrees of latitude and longitude.
                    double latlongDegrees = 360 / (Math.Pow(2, zoomLevel));
                    System.Diagnostics.Debug.WriteLine(zoomLevel + " -> " + latlongDegrees);
                    // VisibleRegion is null until the map has shown a region, and in that case the
                    // move is skipped.
                    if (map.VisibleRegion != null)
                        map.MoveToRegion(new MapSpan(map.VisibleRegion.Center, latlongDegrees, latlongDegrees));
            };

            var btnCarte = new Button { Text = "Carte" };
            var btnHybride = new Button { Text = "Hybride" };
            var btnSatellite = new Button { Text = "Satellite" };
            // All three buttons share one handler that tells them apart by their Text, so changing
            // a label also means changing the matching case in HandleClicked.
            btnCarte.Clicked += HandleClicked;
            btnHybride.Clicked += HandleClicked;
            btnSatellite.Clicked += HandleClicked;
            var choix = new StackLayout
            {
                Padding = 10,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    btnCarte,
                    btnHybride,
                    btnSatellite
                }
            };

            StackLayout stackLayout = new StackLayout
            {
                Padding = 10,
                Spacing = 0
            };

            stackLayout.Children.Add(map);
            stackLayout.Children.Add(slider);
            stackLayout.Children.Add(choix);
            Content = stackLayout;
            // Every change of VisibleRegion recomputes the bounding box, which is only written to
            // debug output.
            map.PropertyChanged += (sender, e) =>
            {
                System.Diagnostics.Debug.WriteLine(e.PropertyName + " just changed!");
                if (e.PropertyName == "VisibleRegion" && map.VisibleRegion != null)
                {
                    CalculateBoundingCoordinates(map.VisibleRegion);
                }
            };
        }

        //Calcul de la distance entre 2 Coordonnées
        private double CalculDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Spherical law of cosines: the cosine of the central angle comes from both latitudes
            // and the longitude difference.
            double theta = lon1 - lon2;
            double dist = Math.Sin(Deg2rad(lat1)) * Math.Sin(Deg2rad(lat2)) + Math.Cos(Deg2rad(lat1)) * Math.Cos(Deg2rad(lat2)) * Math.Cos(Deg2rad(theta));
            // Math.Min caps rounding overshoot above 1, which would otherwise make Acos return NaN
            // for nearly identical points.
            dist = Math.Acos(Math.Min(dist, 1));
            dist = Rad2deg(dist);
            // Arc degrees times 60 gives nautical miles, and 1.1515 turns that into statute miles.
            // For example, (0,0) to (0,1) gives 1 degree, which is 60 × 1.1515 ≈ 69.09 miles.
            dist = dist * 60 * 1.1515;
            // 'K' converts to kilometres and 'N' to nautical miles. Any other unit, such as the
            // 'M' used by PositionMap, stays in statute miles.
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private double Deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double Rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        private void PositionMap()
        {

            //positionnement de la map
            double distance = 3;
            // The centre is the mean of the pins' coordinates, not the middle of their bounding
            // box.
            Position centerPosition = new Position(latitude.Average(), longitude.Average());

            // A single pin keeps the default 3-mile radius. With several pins, the radius is the
            // diagonal of their bounding box, and because the mean lies inside that box, every pin
            // falls within the circle.
            if (compteur > 1)
            {
                distance = CalculDistance(latitude.Max(), longitude.Max(), latitude.Min(), longitude.Min(), 'M');
            }


            map.MoveToRegion(MapSpan.FromCenterAndRadius(centerPosition, Distance.FromMiles(distance)));
            // The same move is repeated once after 500 ms, and returning false stops the timer so
            // it does not fire again.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
           {

               map.MoveToRegion(MapSpan.FromCenterAndRadius(centerPosition, Distance.FromMiles(distance)));
               return false;
           });
        }
        void HandleClicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Text that matches none of the cases leaves the map type unchanged.
            switch (button.Text)
            {

                case "Carte":
                    map.MapType = MapType.Street;
                    break;
                case "Hybride":
                    map.MapType = MapType.Hybrid;
                    break;
                case "Satellite":
                    map.MapType = MapType.Satellite;
                    break;
            }
        }

        /// <summary>
        /// Derives the visible box edges from the region's centre and its spans, each split in half
        /// on either side.
        /// </summary>
        private static void CalculateBoundingCoordinates(MapSpan region)
        {
            var center = region.Center;

            var halfHeightDegrees = region.LatitudeDegrees / 2;
            var halfWidthDegrees = region.LongitudeDegrees / 2;

            var left = center.Longitude - halfWidthDegrees;
            var right = center.Longitude + halfWidthDegrees;
            var top = center.Latitude + halfHeightDegrees;
            var bottom = center.Latitude - halfHeightDegrees;

            // Adjust for International Date Line (+/- 180 degrees longitude)
            if (left < -180) left = 180 + (180 + left);
            // Wraps edges across ±180, for example left -190 becomes 180 + (180 - 190) = 170 and
            // right 190 becomes -170.
            if (right > 180) right = -180 + (right - 180);

            System.Diagnostics.Debug.WriteLine("Bounding box:");
            System.Diagnostics.Debug.WriteLine("                    " + top);
            System.Diagnostics.Debug.WriteLine("  " + left + "                " + right);
            System.Diagnostics.Debug.WriteLine("                    " + bottom);
        }
    }
  }
