// Stand-in for Shader (UnityEngine): only a name; Find makes one for any name.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
