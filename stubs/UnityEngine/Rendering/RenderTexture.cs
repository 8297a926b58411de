// Stand-in for RenderTexture (UnityEngine): a camera target; nothing is drawn.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { }

        public bool Create() => true;
        public void Release() { }
    }
}
