/*
 * Mirrors canvas button clicks to other players: a local click sends the button's path under this
 * transform by RPC, and each receiver finds the button by that path and invokes its onClick.
 */
using BeamNetworking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(BeamView))]
public class ButtonsView : CanvasListener
{
    protected BeamView beamView;
    protected bool networkCall;

    protected virtual void Awake()
    {
        if(beamView == null) {
            beamView = GetComponent<BeamView>();
        }
    }

    #region CanvasListener implementation
    public override void ButtonClicked(Button button) {
        base.ButtonClicked(button);
        if(!networkCall) {
            string path = SharedMethods.GetPathTo(transform, button.transform);
            beamView.RPC("RPC_NetworkCanvas_ButtonClicked", RpcTarget.Others, path);
        }
        networkCall = false;
    }
    #endregion

    [BeamRPC] private void RPC_NetworkCanvas_ButtonClicked(string path) {
        // Marks the replayed click so that, if it reaches ButtonClicked, it is not sent back to
        // the others.
        networkCall = true;
        transform.Find(path).GetComponent<Button>().onClick.Invoke();
    }
}
