// Stand-in for Texture2D (UnityEngine): a sized texture without pixels.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
