// Stand-in for Xamarin.Forms: value types (Color, LayoutOptions, Thickness, GridLength),
// image sources and easings.
using System;
using System.Globalization;
using System.IO;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly bool isSet;

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        /// <summary>
        /// Components are stored as given; Xamarin.Forms clamps each to the range 0 to 1.
        /// </summary>
        public Color(double r, double g, double b, double a)
        {
            isSet = true;
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        /// <summary>
        /// All components read 0 here; Xamarin.Forms' Color.Default has -1 for each.
        /// </summary>
        public static readonly Color Default = default(Color);
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".
        public static Color FromHex(string hex)
        {
            // Xamarin.Forms returns Color.Default for a length other than 3, 4, 6 or 8 digits;
            // here 5 or 7 digits are parsed as they stand, and a non-hex digit makes uint.Parse
            // throw.
            hex = hex.TrimStart('#');
            if (hex.Length <= 4)
            {
                var expanded = "";
                foreach (var c in hex)
                    expanded += new string(c, 2);
                hex = expanded;
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int a = hex.Length == 8 ? (int)(value >> 24) & 0xFF : 255;
            return FromRgba((int)(value >> 16) & 0xFF, (int)(value >> 8) & 0xFF, (int)value & 0xFF, a);
        }

        public override bool Equals(object obj) => obj is Color other && other.isSet == isSet && other.R == R && other.G == G && other.B == B && other.A == A;
        public override int GetHashCode() => HashCode.Combine(isSet, R, G, B, A);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }

        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }

        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        /// <summary>
        /// The stream factory is ignored; Xamarin.Forms keeps it to load the image.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource();

        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
    }

    public sealed class StreamImageSource : ImageSource { }

    public class Easing
    {
        public static readonly Easing Linear = new Easing();
        public static readonly Easing CubicInOut = new Easing();
    }
}
