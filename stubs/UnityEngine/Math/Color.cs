// Stand-in for Color (UnityEngine): RGBA float colour with Unity's named colours and HSV conversion.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f);
        public static Color cyan => new Color(0, 1, 1);
        public static Color magenta => new Color(1, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color grey => gray;
        public static Color clear => new Color(0, 0, 0, 0);

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

        // Unity's algorithm, including its sector handling for H outside 0..1.
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            if (S == 0f) return new Color(V, V, V);
            if (V == 0f) return new Color(0, 0, 0);
            float h = H * 6f;
            int sector = (int)Math.Floor(h);
            float t = h - sector, p = V * (1 - S), q = V * (1 - S * t), u = V * (1 - S * (1 - t));
            Color c = sector switch
            {
                0 or 6 => new Color(V, u, p),
                1 => new Color(q, V, p),
                2 => new Color(p, V, u),
                3 => new Color(p, q, V),
                4 => new Color(u, p, V),
                5 or -1 => new Color(V, p, q),
                _ => new Color(0, 0, 0),
            };
            if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); }
            return c;
        }

        public static void RGBToHSV(Color c, out float H, out float S, out float V)
        {
            if (c.b > c.g && c.b > c.r) Hsv(4f, c.b, c.r, c.g, out H, out S, out V);
            else if (c.g > c.r) Hsv(2f, c.g, c.b, c.r, out H, out S, out V);
            else Hsv(0f, c.r, c.g, c.b, out H, out S, out V);
        }

        static void Hsv(float offset, float dominant, float one, float two, out float H, out float S, out float V)
        {
            V = dominant;
            if (V == 0f) { S = 0f; H = 0f; return; }
            float diff = V - Math.Min(one, two);
            S = diff != 0f ? diff / V : 0f;
            H = (offset + (diff != 0f ? (one - two) / diff : one - two)) / 6f;
            if (H < 0f) H += 1f;
        }

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
        public static Color operator *(float d, Color x) => x * d;
        public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
        // Unity compares as Vector4: squared distance below 1e-10.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);

        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
}
