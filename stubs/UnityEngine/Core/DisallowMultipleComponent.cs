// Stand-in for DisallowMultipleComponent (UnityEngine): one component of this type per GameObject (not enforced here).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public sealed class DisallowMultipleComponent : Attribute { }
