/*
 * Shows a scene object's model. When read from scene data, it copies the named model's template
 * under itself; if that model is not loaded yet, it waits on RelaySceneManager.ModelLoaded and
 * copies the model once one of that name arrives. Each copy is activated, gets a MeshCollider on
 * every part that has a mesh, and has its hierarchy tagged for teleporting. The event subscription
 * ends on the first matching load or when the object is destroyed.
 */
using UnityEngine;

public class RelaySceneObjectMono_Model : RelaySceneObjectMono
{
    public override void ReadFromSceneObject()
    {
        base.ReadFromSceneObject();

        // The base read runs first, then the model named in the data is copied.
        CopyModel(GetSceneObject<RelaySceneObject_Model>().modelName);
    }

    protected virtual void CopyModel(string modelName)
    {
        RelayModel model = RelaySceneManager.instance.GetLoadedModel(modelName);
        if (model != null && model.GameObject != null)
        {
            CopyModel(model);
        }
        else
        {
            // Waits for the model; the handler removes itself after the first matching load.
            RelaySceneManager.instance.ModelLoaded += OnModelLoaded;
        }
    }

    protected virtual void OnModelLoaded(RelayModel model)
    {
        // The event fires for every model, so only one with this object's model name is used.
        if (model != null && model.GameObject != null && model.name == ((RelaySceneObject_Model)sceneObject).modelName)
        {
            CopyModel(model);
            RelaySceneManager.instance.ModelLoaded -= OnModelLoaded;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // An object destroyed before its model arrived stops waiting for it.
        RelaySceneManager.instance.ModelLoaded -= OnModelLoaded;
    }

    protected virtual void CopyModel(RelayModel model)
    {
        if (model != null && model.GameObject != null)
        {
            // The template is copied as a child of this object and the copy is activated; the
            // template itself stays inactive.
            GameObject newModel = Instantiate(model.GameObject, transform);
            newModel.SetActive(true);
            newModel.GetComponent<RelayModelMono>().Initialize(model);

            CreateModelColliders3(newModel);

            EnableTeleport();
        }
    }

    protected void CreateModelColliders1(GameObject model)
    {
        SharedMethods.CreateColliders(model);
    }

    protected void CreateModelColliders2(GameObject model)
    {
    }

    protected void CreateModelColliders3(GameObject model)
    {
        // Adds one collider per object that has a mesh, so each collider follows its own part's
        // transform.
        MeshFilter[] meshFilters = model.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshFilter in meshFilters)
        {
            if (meshFilter.mesh != null)
                meshFilter.gameObject.AddComponent<MeshCollider>();
        }
    }

    protected void CreateModelColliders4(GameObject model)
    {
        bool combineSubmeshes = true;

        System.Collections.Generic.List<CombineInstance> combine = new System.Collections.Generic.List<CombineInstance>();
        MeshFilter[] meshFilters = model.GetComponentsInChildren<MeshFilter>();

        foreach (MeshFilter meshFilter in meshFilters)
        {
            if (combineSubmeshes)
            {
                for (int i = 0; i < meshFilter.mesh.subMeshCount; i++)
                {
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = meshFilter.mesh;
                    ci.subMeshIndex = i;
                    ci.transform = transform.worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
                    combine.Add(ci);
                }
            }
            else
            {
                CombineInstance ci = new CombineInstance();
                ci.mesh = meshFilter.mesh;
                ci.transform = transform.worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
                combine.Add(ci);
            }
        }

        SkinnedMeshRenderer[] skinnedMeshRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
        {
            if (combineSubmeshes)
            {
                for (int i = 0; i < skinnedMeshRenderer.sharedMesh.subMeshCount; i++)
                {
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = skinnedMeshRenderer.sharedMesh;
                    ci.subMeshIndex = i;
                    ci.transform = transform.worldToLocalMatrix * skinnedMeshRenderer.transform.localToWorldMatrix;
                    combine.Add(ci);
                }
            }
            else
            {
                CombineInstance ci = new CombineInstance();
                ci.mesh = skinnedMeshRenderer.sharedMesh;
                ci.transform = transform.worldToLocalMatrix * skinnedMeshRenderer.transform.localToWorldMatrix;
                combine.Add(ci);
            }
        }


        MeshCollider collider = gameObject.AddComponent<MeshCollider>();
        Mesh mesh = new Mesh();
        mesh.CombineMeshes(combine.ToArray(), combineSubmeshes, true);
        collider.sharedMesh = mesh;
    }

    protected virtual void EnableTeleport()
    {
        // The tag "TeleportEnabled" must be defined in the project's tag list, or assigning it
        // throws.
        SharedMethods.RunOnChildrenRecursive(gameObject, delegate(GameObject g)
        {
            g.tag = "TeleportEnabled";
        });
    }
}
