// Stand-in for TooltipAttribute (UnityEngine): inspector tooltip (no effect here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class TooltipAttribute : Attribute
{
    public TooltipAttribute(string tooltip) { }
}
