using UnityEngine;

/// <summary>
/// Keeps this object at focusPoint, a point in gameObjectToFollow's local space, while it has one.
/// </summary>
public class CustomFollow : MonoBehaviour
{
    public GameObject gameObjectToFollow;
    public Vector3 focusPoint;

    private void LateUpdate()
    {
        if (gameObjectToFollow != null)
        {
            transform.position = gameObjectToFollow.transform.TransformPoint(focusPoint);
        }
    }
}
