// Stand-in for Xamarin.Forms: value types (Color, LayoutOptions, Thickness, GridLength, Keyboard),
// image sources and easings.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color
    {
        readonly bool isSet;

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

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
        public bool IsDefault => !isSet;

        public static readonly Color Default = default(Color);
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Yellow = FromRgb(255, 255, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color OrangeRed = FromRgb(255, 69, 0);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".
        public static Color FromHex(string hex)
        {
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

        // A color name of the static fields above, or a "#hex" value.
        public static Color Parse(string value)
        {
            value = value.Trim();
            if (value.StartsWith("#"))
                return FromHex(value);
            var field = typeof(Color).GetField(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field == null)
                throw new FormatException("Unknown color: " + value);
            return (Color)field.GetValue(null);
        }

        static int Byte(double component) => (int)Math.Round(component * 255);

        public override string ToString()
        {
            if (IsDefault)
                return "Default";
            var rgb = Byte(R).ToString("X2") + Byte(G).ToString("X2") + Byte(B).ToString("X2");
            return A >= 1 ? "#" + rgb : "#" + Byte(A).ToString("X2") + rgb;
        }

        public override bool Equals(object obj) => obj is Color other && other.isSet == isSet && other.R == R && other.G == G && other.B == B && other.A == A;
        public override int GetHashCode() => HashCode.Combine(isSet, R, G, B, A);
        public static bool operator ==(Color left, Color right) => left.Equals(right);
        public static bool operator !=(Color left, Color right) => !left.Equals(right);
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
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public static LayoutOptions Parse(string value)
        {
            var field = typeof(LayoutOptions).GetField(value.Trim(), BindingFlags.Public | BindingFlags.Static);
            if (field == null)
                throw new FormatException("Unknown layout options: " + value);
            return (LayoutOptions)field.GetValue(null);
        }

        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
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

        // "a", "a,b" or "a,b,c,d".
        public static Thickness Parse(string value)
        {
            var parts = Array.ConvertAll(value.Split(','), p => double.Parse(p.Trim(), CultureInfo.InvariantCulture));
            switch (parts.Length)
            {
                case 1: return new Thickness(parts[0]);
                case 2: return new Thickness(parts[0], parts[1]);
                case 4: return new Thickness(parts[0], parts[1], parts[2], parts[3]);
                default: throw new FormatException("Bad thickness: " + value);
            }
        }

        public override string ToString() => FormattableString.Invariant($"{Left},{Top},{Right},{Bottom}");
    }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;

        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);

        // "*", "2*", "Auto" or "100".
        public static GridLength Parse(string value)
        {
            value = value.Trim();
            if (string.Equals(value, "Auto", StringComparison.OrdinalIgnoreCase))
                return Auto;
            if (value.EndsWith("*"))
            {
                var factor = value.TrimEnd('*');
                return new GridLength(factor == "" ? 1 : double.Parse(factor, CultureInfo.InvariantCulture), GridUnitType.Star);
            }
            return new GridLength(double.Parse(value, CultureInfo.InvariantCulture));
        }

        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value.ToString(CultureInfo.InvariantCulture) + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class Keyboard
    {
        readonly string name;

        Keyboard(string name) { this.name = name; }

        public static readonly Keyboard Default = new Keyboard(nameof(Default));
        public static readonly Keyboard Plain = new Keyboard(nameof(Plain));
        public static readonly Keyboard Text = new Keyboard(nameof(Text));
        public static readonly Keyboard Chat = new Keyboard(nameof(Chat));
        public static readonly Keyboard Email = new Keyboard(nameof(Email));
        public static readonly Keyboard Numeric = new Keyboard(nameof(Numeric));
        public static readonly Keyboard Telephone = new Keyboard(nameof(Telephone));
        public static readonly Keyboard Url = new Keyboard(nameof(Url));

        public static Keyboard Parse(string value)
        {
            var field = typeof(Keyboard).GetField(value.Trim(), BindingFlags.Public | BindingFlags.Static);
            if (field == null)
                throw new FormatException("Unknown keyboard: " + value);
            return (Keyboard)field.GetValue(null);
        }

        public override string ToString() => name;
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };

        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource(stream);

        public static implicit operator ImageSource(string source) => source == null ? null : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }

        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;

        public override string ToString() => File;
    }

    // The stream is read once, the first time it is asked for; later calls get the same bytes.
    public sealed class StreamImageSource : ImageSource
    {
        byte[] bytes;

        public StreamImageSource(Func<Stream> stream)
        {
            Stream = () =>
            {
                if (bytes == null)
                {
                    using (var source = stream())
                    using (var copy = new MemoryStream())
                    {
                        source.CopyTo(copy);
                        bytes = copy.ToArray();
                    }
                }
                return new MemoryStream(bytes, false);
            };
        }

        public Func<Stream> Stream { get; }

        public override string ToString() => "(image)";
    }

    public class Easing
    {
        readonly Func<double, double> function;

        public Easing(Func<double, double> easingFunc) { function = easingFunc; }

        public double Ease(double v) => function(v);

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? Math.Pow(x * 2, 3) / 2 : (Math.Pow((x - 1) * 2, 3) + 2) / 2);
    }
}
