using System;

namespace BeamNetworking {
    // Marks a method that BeamView.RPC may call by name.
    [AttributeUsage(AttributeTargets.Method)]
    public class BeamRPC : Attribute {
    }
}
