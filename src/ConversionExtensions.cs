using UnityEngine;

/// <summary>
/// Vector3, Quaternion and Color as float arrays (x,y,z / x,y,z,w / r,g,b,a) for Hashtable data and
/// serialized files.
/// </summary>
public static class ConversionExtensions
{
    public static Vector3 ToV3(this float[] a)
    {
        return new Vector3(a[0], a[1], a[2]);
    }

    public static Quaternion ToQ(this float[] a)
    {
        return new Quaternion(a[0], a[1], a[2], a[3]);
    }

    /// <summary>
    /// Three values give an opaque colour.
    /// </summary>
    public static Color ToColor(this float[] a)
    {
        return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
    }

    public static float[] ToFA(this Vector3 v)
    {
        return new[] { v.x, v.y, v.z };
    }

    public static float[] ToFA(this Quaternion q)
    {
        return new[] { q.x, q.y, q.z, q.w };
    }

    public static float[] ToFA(this Color c)
    {
        return new[] { c.r, c.g, c.b, c.a };
    }
}
