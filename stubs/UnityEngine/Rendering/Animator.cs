// Stand-in for Animator (UnityEngine): keeps parameter values; no state machine runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetBool(string name, bool value) => parameters[name] = value ? 1f : 0f;
        public bool GetBool(string name) => GetFloat(name) != 0f;
        public float GetFloat(string name) => parameters.TryGetValue(name, out float v) ? v : 0f;
    }
}
