using System;
using System.Collections;
using System.Runtime.Serialization;

namespace BeamNetworking {
    // Lets the binary formatter build only the types that scenes and messages hold: this program's
    // own types, primitives, strings, Hashtable, arrays and the generic lists and dictionaries of
    // these. Any other type in the stream stops the read.
    public class KnownTypesBinder : SerializationBinder {
        static readonly string[] knownGenerics = {
            "System.Collections.Generic.List`1",
            "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.GenericEqualityComparer`1"
        };

        public override Type BindToType(string assemblyName, string typeName) {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsKnown(type))
                throw new SerializationException("Type not allowed: " + typeName);
            return type;
        }

        static bool IsKnown(Type type) {
            if (type.IsArray)
                return IsKnown(type.GetElementType());
            if (type.IsGenericType)
                return Array.IndexOf(knownGenerics, type.GetGenericTypeDefinition().FullName) >= 0 &&
                    Array.TrueForAll(type.GetGenericArguments(), IsKnown);
            return type.IsPrimitive || type == typeof(string) || type == typeof(object) ||
                type == typeof(Hashtable) || type.Assembly == typeof(KnownTypesBinder).Assembly;
        }
    }
}
