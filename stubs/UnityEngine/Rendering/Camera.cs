// Stand-in for Camera (UnityEngine): view settings and render target; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;

        // First enabled active camera tagged MainCamera, else the first enabled active one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
    }
}
