// Stand-in for RangeAttribute (UnityEngine): inspector slider range (no effect here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}
