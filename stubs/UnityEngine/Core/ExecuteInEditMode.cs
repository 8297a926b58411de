// Stand-in for ExecuteInEditMode (UnityEngine): runs in edit mode (no effect here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }
