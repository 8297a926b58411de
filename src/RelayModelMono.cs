/*
 * Keeps a GameObject's uniform local scale equal to a RelayModel's Scale: Initialize applies it
 * once and subscribes to ScaleUpdated, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelayModelMono : MonoBehaviour
{
    public RelayModel relayModel = null;

    public void Initialize(RelayModel relayModel)
    {
        this.relayModel = relayModel;

        SetScale();

        relayModel.ScaleUpdated += SetScale;
    }

    private void OnDestroy()
    {
        if (relayModel != null)
        {
            relayModel.ScaleUpdated -= SetScale;
        }
    }

    public void SetScale()
    {
        this.transform.localScale = Vector3.one * relayModel.Scale;
    }
}
