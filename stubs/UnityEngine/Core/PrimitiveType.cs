// Stand-in for PrimitiveType (UnityEngine): shapes made by GameObject.CreatePrimitive.
namespace UnityEngine;

public enum PrimitiveType { Sphere, Cube }
