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
        public static Color red => new Color(1, 0, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f);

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

        // Unity compares as Vector4: squared distance below 1e-10.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
}
