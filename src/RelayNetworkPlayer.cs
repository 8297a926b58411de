/*
 * Avatar component for a networked player. The owning client publishes its shirt colour and join
 * status as player custom properties, and moves its status to Paused or Active as workspace
 * projects change and load. Every copy reads its owner's properties, at start and on each update,
 * to set the nameplate, shirt colour and opacity. The master indicator shows on the master
 * client's avatar.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using BeamNetworking;



public class RelayNetworkPlayer : MonoBehaviourBeamCallbacks
{
    public static string userIDKey = "userID";
    public string userID;
    public static string tshirtColorKey = "tshirtColor";
    public Color tshirtColor;
    public static string playerStatusKey = "playerStatus";


    public NetworkVRTKAvatar avatar;
    public GameObject nameplate;
    public TextMeshProUGUI nameplateText;
    public GameObject masterIndicator;
    public GameObject tshirt;

    public RelayNetworkPlayerStatus playerStatus;

    /// <summary>
    /// Kept so the same delegate can be removed in OnDestroy. It is set only on the owner, so it
    /// also marks that the subscriptions exist.
    /// </summary>
    private System.Action<RelayProject> networkProjectLoaded;

    protected virtual void Start()
    {
        if (beamView.IsMine)
        {
            SetTShirtColor();
            SetPlayerStatus(RelayNetworkPlayerStatus.Joining);
            // Workspace project events drive the status: a change pauses and a load activates.
            RelayWorkspaceUIManager.instance.NetworkProjectChanged += OnNetworkProjectChanged;
            networkProjectLoaded = (RelayProject p) => OnNetworkProjectLoaded();
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded += networkProjectLoaded;
            nameplate.SetActive(false);
        }
        GetUserInfo(beamView.Owner.CustomProperties);
        // Compares players, so only the master client's avatar shows the indicator.
        masterIndicator.SetActive(BeamNetwork.MasterClient == beamView.Owner);
    }

    protected virtual void OnDestroy()
    {
        if (networkProjectLoaded != null)
        {
            // Unsubscribes only on the owner, the one copy that subscribed.
            RelayWorkspaceUIManager.instance.NetworkProjectChanged -= OnNetworkProjectChanged;
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded -= networkProjectLoaded;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    protected virtual void OnNetworkProjectChanged()
    {
        SetPlayerStatus(RelayNetworkPlayerStatus.Paused);
    }

    protected virtual void OnNetworkProjectLoaded()
    {
        SetPlayerStatus(RelayNetworkPlayerStatus.Active);
    }

    public virtual void SetTShirtColor()
    {
        // The hue steps 0.15 per actor number from 0: actor 1 gets 0, actor 3 gets 0.3 and actor 8
        // gets 0.05. The colour travels as a float array.
        Color color = Color.HSVToRGB(((BeamNetwork.LocalPlayer.ActorNumber - 1) * 0.15f) % 1f, 1f, 1f);
        var hash = new System.Collections.Hashtable();
        hash.Add(tshirtColorKey, color.ToFA());
        BeamNetwork.LocalPlayer.SetCustomProperties(hash);
    }

    public virtual void SetPlayerStatus(RelayNetworkPlayerStatus playerStatus)
    {
        var hash = new System.Collections.Hashtable();
        hash.Add(playerStatusKey, (int)playerStatus);
        BeamNetwork.LocalPlayer.SetCustomProperties(hash);
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, System.Collections.Hashtable changedProps)
    {
        if (targetPlayer == beamView.Owner)
        {
            GetUserInfo(changedProps);
        }
    }

    protected virtual void GetUserInfo(System.Collections.Hashtable props)
    {
        // Each key is applied only if present, so a partial update leaves the other fields alone.
        if (props.ContainsKey(userIDKey))
        {
            userID = (string)props[userIDKey];
            nameplateText.text = userID;
        }
        if (props.ContainsKey(tshirtColorKey))
        {
            tshirtColor = ((float[])props[tshirtColorKey]).ToColor();
            ColorSetter.SetColorRecursive(tshirt, tshirtColor, null, true);
        }
        if (props.ContainsKey(playerStatusKey))
        {
            playerStatus = (RelayNetworkPlayerStatus)props[playerStatusKey];
            // Active is opaque; Joining, Paused and any other status draw the avatar half
            // transparent.
            if (playerStatus == RelayNetworkPlayerStatus.Active)
            {
                StandardShaderUtils.TransparentToOpaque(gameObject);
                ColorSetter.SetAlphaRecursive(gameObject, 1f);
            }
            else
            
            { 
                StandardShaderUtils.OpaqueToTransparent(gameObject);
                ColorSetter.SetAlphaRecursive(gameObject, 0.5f);
            }
        }
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        masterIndicator.SetActive(newMasterClient == beamView.Owner);
    }
}
