using System.Collections.Generic;
using UnityEngine;
using VRTK;

/// <summary>
/// The simulator's controller SDK: a named button is pressed while its mapped key is held and the
/// controller's hand is the selected one.
/// </summary>
public class SDK_PSimController : SDK_BaseController
{
    protected Dictionary<string, KeyCode> keyMappings = new Dictionary<string, KeyCode>();

    public virtual void SetKeyMappings(Dictionary<string, KeyCode> givenKeyMappings)
    {
        keyMappings = givenKeyMappings;
    }

    public override bool IsButtonPressed(GameObject controller, string button)
    {
        SDK_PSimControllerSimulator hand = controller.GetComponentInParent<SDK_PSimControllerSimulator>();
        KeyCode key;
        return hand != null && hand.selected && keyMappings.TryGetValue(button, out key) && Input.GetKey(key);
    }
}
