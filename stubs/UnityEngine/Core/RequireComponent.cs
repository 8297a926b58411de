// Stand-in for RequireComponent (UnityEngine): AddComponent adds the listed types first when missing.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] types;
    public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
    {
        types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
    }
}
