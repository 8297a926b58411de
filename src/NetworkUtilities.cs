using UnityEngine;
using BeamNetworking;

/// <summary>
/// Ids that every client resolves to the same object: a view's id, or the scene path of an object
/// without a view.
/// </summary>
public static class NetworkUtilities
{
    // The nearest view on the object or a parent, or the one a BeamViewReference there names.
    public static BeamView GetBeamView(GameObject gameObject)
    {
        for (Transform t = gameObject.transform; t != null; t = t.parent)
        {
            BeamView view = t.GetComponent<BeamView>();
            if (view != null) return view;
            BeamViewReference reference = t.GetComponent<BeamViewReference>();
            if (reference != null) return reference.beamView;
        }
        return null;
    }

    public static BeamView FindPV(string id)
    {
        return int.TryParse(id, out int viewID) ? BeamNetwork.GetView(viewID) : null;
    }

    public static string GetID(GameObject gameObject)
    {
        BeamView view = gameObject.GetComponent<BeamView>();
        if (view != null) return view.ViewID.ToString();
        // With no root, the path runs from the scene root down to the object.
        return SharedMethods.GetPathTo(null, gameObject.transform);
    }

    public static GameObject GetObjectFromID(string id)
    {
        BeamView view = FindPV(id);
        if (view != null) return view.gameObject;
        int slash = id.IndexOf('/');
        GameObject root = GameObject.Find(slash < 0 ? id : id.Substring(0, slash));
        if (root == null || slash < 0) return root;
        Transform found = root.transform.Find(id.Substring(slash + 1));
        return found != null ? found.gameObject : null;
    }
}
