// Stand-in for Texture (UnityEngine): base of textures, only a size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
