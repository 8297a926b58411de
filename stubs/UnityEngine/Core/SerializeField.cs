// Stand-in for SerializeField (UnityEngine): field is serialized even when not public.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
