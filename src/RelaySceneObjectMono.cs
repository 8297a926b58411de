/*
 * Runtime side of a scene object, synced over BeamNetworking. On the owner, Initialize applies the
 * stored data to the GameObject and sends it, buffered, to the others. A receiver waits until the
 * network project is loaded, builds a scene object of the named type, applies the data and adds it
 * to the current scene. Parent changes are caught in OnTransformParentChanged, linked through
 * PVLink and broadcast. Incoming parent IDs are applied by a coroutine that waits for the parent
 * to exist, and WriteToSceneObject copies live state back for saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BeamNetworking;

public class RelaySceneObjectMono : MonoBehaviourBeam
{
    public RelaySceneObject sceneObject = null;
    /// <summary>
    /// ID of the scene object currently parenting this one, or empty; updated only in
    /// OnTransformParentChanged.
    /// </summary>
    public string parentID = string.Empty;

    PVLink pVLink = null;

    Coroutine initializeCoroutine = null;
    Coroutine setParentCoroutine = null;
    System.Action<RelayProject> pendingSetParent = null;

    public virtual T GetSceneObject<T>() where T : RelaySceneObject
    {
        if (!RelaySceneObject.IsNull(sceneObject) && 
            sceneObject is T result)
        {
            return result;
        }
        return default(T);
    }

    /// <summary>
    /// Sets up the two-way link; Mono keeps an earlier link if one exists.
    /// </summary>
    public virtual void Initialize(RelaySceneObject sceneObject)
    {
        this.sceneObject = sceneObject;
        sceneObject.Mono = this;
        this.ReadFromSceneObject();
    }

    public virtual void ReadFromSceneObject()
    {
        //if i'm the one who loaded the scene,
        //send it to the others
        if (beamView.IsMine)
        {
            Hashtable sceneObjectData = sceneObject.Data;
            // This short class name is what the receiver hands to Type.GetType.
            sceneObjectData["type"] = sceneObject.GetType().Name;
            beamView.RPC("RPC_Initialize", RpcTarget.OthersBuffered, sceneObjectData);
        }

        gameObject.name = sceneObject.Name;
        sceneObject.stransform.ApplyTo(transform);
        InternalSetParent(sceneObject.parentID);
    }

    public virtual void WriteToSceneObject()
    {
        sceneObject.stransform.CopyFrom(transform);
        sceneObject.parentID = parentID;
    }

    /// <summary>
    /// Only the owner destroys across the network; anyone else asks the owner through RPC_Destroy.
    /// </summary>
    public virtual void Destroy()
    {
        if (beamView.IsMine)
        {
            BeamNetwork.Destroy(this.gameObject);
        }
        else
        {
            beamView.RPC("RPC_Destroy", beamView.Owner);
        }
    }

    protected virtual void Awake()
    {
        if (pVLink == null)
            pVLink = this.gameObject.GetOrAddComponent<PVLink>();
    }

    /// <summary>
    /// Unity calls this after any reparenting, including the one SetParent performs, which is how
    /// parentID catches up after InternalSetParent. Only the owner broadcasts, so receivers do not
    /// echo the change back.
    /// </summary>
    protected virtual void OnTransformParentChanged()
    {
        string currentParentID = CurrentParentID();
        //nothing changed
        if (currentParentID == parentID) return;

        if (!string.IsNullOrEmpty(parentID))
        {
            RemoveParentReference(parentID);
        }

        AddParentReference(currentParentID);

        parentID = currentParentID;

        if (beamView.IsMine)
        {
            beamView.RPC("RPC_SetParent", RpcTarget.OthersBuffered, currentParentID);
        }
    }

    /// <summary>
    /// Drops the record from the scene manager and unsubscribes any parent assignment still waiting
    /// for the project.
    /// </summary>
    protected virtual void OnDestroy()
    {
        RelaySceneManager.instance.DestroySceneObject(sceneObject);
        if (pendingSetParent != null)
        {
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded -= pendingSetParent;
        }
    }
  
    /// <summary>
    /// GetComponentInParent searches the parent and its ancestors, so the nearest enclosing scene
    /// object counts even through plain transforms. For example, an object under "Holder" under
    /// object X yields X's ID.
    /// </summary>
    protected virtual string CurrentParentID()
    {
        string parentID = string.Empty;
        if (transform.parent != null)
        {
            RelaySceneObjectMono mono = transform.parent.GetComponentInParent<RelaySceneObjectMono>();
            if (mono != null)
            {
                parentID = mono.sceneObject.ID;
            }
        }
        return parentID;
    }

    protected virtual void InternalSetParent(string parentID)
    {
        // Compares with the ID last recorded by OnTransformParentChanged, not with a pending
        // request.
        if (parentID == this.parentID) return;

        // A newer parent, none included, replaces one still being waited for.
        if (setParentCoroutine != null)
        {
            StopCoroutine(setParentCoroutine);
        }

        if(string.IsNullOrEmpty(parentID))
        {
            transform.parent = null;
            return;
        }

        setParentCoroutine = StartCoroutine(SetParent(parentID));
    }

    /// <summary>
    /// Looks up the parent once, then polls every frame until its Mono is registered in the current
    /// scene.
    /// </summary>
    protected virtual IEnumerator SetParent(string parentID)
    {
        RelaySceneObjectMono newParent = RelaySceneManager.instance.currentScene.
            GetSceneObjectMono(parentID);

        //if we're loading the project, this could get called before
        //all the scene members have been loaded, so there may be null references
        while(newParent == null)
        {
            newParent = RelaySceneManager.instance.currentScene.
            GetSceneObjectMono(parentID);
            yield return null;
        }

        this.transform.parent = newParent.transform;
    }

    /// <summary>
    /// Parent links go through PVLink; a parent not found in the current scene is skipped.
    /// </summary>
    protected virtual void AddParentReference(string parentID)
    {
        RelaySceneObjectMono mono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
        if (mono != null)
        {
            pVLink.AddLinkedObject(mono.gameObject);
        }
    }

    protected virtual void RemoveParentReference(string parentID)
    {
        RelaySceneObjectMono mono = RelaySceneManager.instance.currentScene.GetSceneObjectMono(parentID);
        if (mono != null)
        {
            pVLink.RemoveLinkedObject(mono.gameObject);
        }
    }

    #region RPC
    /// <summary>
    /// A later call cancels a wait still pending, so only the newest data is applied.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_Initialize(Hashtable data)
    {
        if (initializeCoroutine != null)
        {
            StopCoroutine(initializeCoroutine);
        }

        //if the project isn't loaded yet
        initializeCoroutine = StartCoroutine(InitializeAfterProjectToLoad(data));
    }

    protected virtual IEnumerator InitializeAfterProjectToLoad(Hashtable data)
    {
        while (!RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded)
        {
            yield return null;
        }
        Initialize(data);
    }

    /// <summary>
    /// Without a scene object yet, one is created by reflection through its (string name)
    /// constructor; an unknown or non-RelaySceneObject type makes the call return without effect.
    /// The data is then applied and read onto the GameObject, and the object joins the current
    /// scene unless already there. Because the receiver does not own the view, ReadFromSceneObject
    /// sends nothing back.
    /// </summary>
    protected virtual void Initialize(Hashtable data)
    {
        if (RelaySceneObject.IsNull(sceneObject))
        {
            string sceneObjectType = (string)data["type"];
            string sceneObjectName = (string)data["name"];

            // Type.GetType with a bare name searches only the calling assembly and the core
            // library.
            System.Type type = System.Type.GetType(sceneObjectType);
            if (type == null || !typeof(RelaySceneObject).IsAssignableFrom(type)) return;

            RelaySceneObject newSceneObject = (RelaySceneObject)System.Activator.
                CreateInstance(type, sceneObjectName);
            this.sceneObject = newSceneObject;

            newSceneObject.Mono = this;
        }
        
        sceneObject.Data = data;

        ReadFromSceneObject();

        if (!RelaySceneManager.instance.currentScene.ContainsSceneObject(sceneObject))
        {
            RelaySceneManager.instance.currentScene.AddSceneObject(sceneObject);
        }
    }

    [BeamRPC]
    protected virtual void RPC_SetParent(string parentID)
    {
        if (RelayWorkspaceUIManager.instance.NetworkProjectIsLoaded)
        {
            InternalSetParent(parentID);
        }
        else
        {
            // Only the latest parent waits, and it runs once.
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded -= pendingSetParent;
            pendingSetParent = (RelayProject p) =>
            {
                RelayWorkspaceUIManager.instance.NetworkProjectLoaded -= pendingSetParent;
                InternalSetParent(parentID);
            };
            RelayWorkspaceUIManager.instance.NetworkProjectLoaded += pendingSetParent;
        }
    }

    /// <summary>
    /// Only the owner acts, matching Destroy sending this to beamView.Owner.
    /// </summary>
    [BeamRPC]
    protected virtual void RPC_Destroy()
    {
        if (this.beamView.IsMine)
        {
            BeamNetwork.Destroy(gameObject);
        }
    }
    #endregion RPC
}
