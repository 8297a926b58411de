// Stand-in for HideInInspector (UnityEngine): field hidden in the inspector (no effect here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
