// Stand-in for Xamarin.Forms: value types (Color with its HSL maths, Thickness, LayoutOptions, GridLength), Easing, enums.
using System;

namespace Xamarin.Forms
{
    public enum TextAlignment { Start, Center, End }

    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public struct Color : IEquatable<Color>
    {
        public Color(double r, double g, double b, double a)
        {
            R = Clamp(r);
            G = Clamp(g);
            B = Clamp(b);
            A = Clamp(a);
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public double Hue { get { Hsl(out var h, out _, out _); return h; } }
        public double Saturation { get { Hsl(out _, out var s, out _); return s; } }
        public double Luminosity { get { Hsl(out _, out _, out var l); return l; } }

        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0, 1);

        public static Color FromHsla(double h, double s, double l, double a = 1)
        {
            h = Clamp(h);
            s = Clamp(s);
            l = Clamp(l);
            if (s == 0)
                return new Color(l, l, l, a);
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            return new Color(Channel(p, q, h + 1 / 3.0), Channel(p, q, h), Channel(p, q, h - 1 / 3.0), a);
        }

        public Color AddLuminosity(double delta) => FromHsla(Hue, Saturation, Luminosity + delta, A);

        static double Channel(double p, double q, double t)
        {
            t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
            return t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
        }

        void Hsl(out double h, out double s, out double l)
        {
            double max = Math.Max(R, Math.Max(G, B)), min = Math.Min(R, Math.Min(G, B)), d = max - min;
            l = (max + min) / 2;
            h = s = 0;
            if (d == 0)
                return;
            s = l < 0.5 ? d / (max + min) : d / (2 - max - min);
            h = (max == R ? (G - B) / d + (G < B ? 6 : 0) : max == G ? (B - R) / d + 2 : (R - G) / d + 4) / 6;
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// This stub prints #AARRGGBB, for example "#FFFF0000" for Red. Xamarin.Forms'
        /// Color.ToString gives a "[Color: A=..., R=..., ...]" form instead.
        /// </summary>
        public override string ToString() => $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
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

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }

    public struct LayoutOptions
    {
        /// <summary>
        /// Only a name is kept in this stub, where Xamarin.Forms' LayoutOptions has an Alignment
        /// and an Expands flag. Two values are equal only when their names are. A
        /// default-constructed value has a null name, yet it prints as Fill.
        /// </summary>
        readonly string name;

        LayoutOptions(string name)
        {
            this.name = name;
        }

        public static readonly LayoutOptions Start = new LayoutOptions(nameof(Start));
        public static readonly LayoutOptions Center = new LayoutOptions(nameof(Center));
        public static readonly LayoutOptions End = new LayoutOptions(nameof(End));
        public static readonly LayoutOptions Fill = new LayoutOptions(nameof(Fill));
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(nameof(CenterAndExpand));
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(nameof(EndAndExpand));
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(nameof(FillAndExpand));

        public override string ToString() => name ?? nameof(Fill);
    }

    public enum GridUnitType { Absolute, Star }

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

        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
    }

    public class Easing
    {
        readonly Func<double, double> ease;

        Easing(Func<double, double> ease)
        {
            this.ease = ease;
        }

        public double Ease(double v) => ease(v);

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1, 3) + 1);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? Math.Pow(x * 2, 3) / 2 : (Math.Pow((x - 1) * 2, 3) + 2) / 2);
    }
}
