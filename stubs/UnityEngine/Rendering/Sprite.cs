// Stand-in for Sprite (UnityEngine): an image asset shown by UI Images.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture;
    }
}
