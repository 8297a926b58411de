// Stand-in for Material (UnityEngine): named shader properties (colours, floats), keywords and tags.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        HashSet<string> keywords = new HashSet<string>();
        Dictionary<string, string> tags = new Dictionary<string, string>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material() { colors["_Color"] = Color.white; }

        public Material(Shader shader) : this() { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
            tags = new Dictionary<string, string>(source.tags);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public void SetOverrideTag(string tag, string value) => tags[tag] = value;
    }
}
