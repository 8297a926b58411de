// Stand-in for Camera (UnityEngine): render target; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
    }
}
