// Stand-in for Texture (UnityEngine): base of textures.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
