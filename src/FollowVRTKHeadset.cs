/*
 * Follows the headset object. It registers so that VRTK_SDKManager toggles it when the loaded
 * setup changes, and each OnEnable re-reads the headset before the base follow starts.
 */
using UnityEngine;
using VRTK;

public class FollowVRTKHeadset : VRTK_TransformFollow
{
    protected virtual void Awake()
    {
        VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected virtual void OnDestroy()
    {
        VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
    }

    protected override void OnEnable()
    {
        gameObjectToFollow = VRTK_DeviceFinder.HeadsetTransform().gameObject;
        base.OnEnable();
    }
}
