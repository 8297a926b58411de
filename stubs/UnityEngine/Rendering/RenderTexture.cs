// Stand-in for RenderTexture (UnityEngine): a camera target that tracks whether it is created.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        bool created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public bool Create() => created = true;
        public void Release() => created = false;
        public bool IsCreated() => created;
    }
}
