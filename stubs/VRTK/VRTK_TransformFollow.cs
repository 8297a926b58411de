// Stand-in for VRTK (VRTK): keeps this object at the position and rotation of gameObjectToFollow.
using UnityEngine;

namespace VRTK
{
    public class VRTK_TransformFollow : MonoBehaviour
    {
        public GameObject gameObjectToFollow;

        protected virtual void OnEnable() => Follow();

        protected virtual void LateUpdate() => Follow();

        protected virtual void Follow()
        {
            if (gameObjectToFollow != null)
            {
                transform.SetPositionAndRotation(gameObjectToFollow.transform.position, gameObjectToFollow.transform.rotation);
            }
        }
    }
}
