// Stand-in for HeaderAttribute (UnityEngine): inspector header (no effect here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}
