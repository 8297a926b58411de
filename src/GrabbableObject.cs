using System.Collections.Generic;
using UnityEngine;
using VRTK;
using BeamNetworking;

public class GrabbableObject : MonoBehaviour
{
    /// <summary>
    /// Materials that take the owner's color; each entry is recolored on every ownership change.
    /// </summary>
    protected List<Material> defaultMaterials;
    protected Color defaultColor;
    protected Material highlightMaterial;
    protected GameObject highlightObject;

    protected int ownerUserID = -1; // -1 means unowned

    protected virtual void Awake()
    {
        defaultMaterials = new List<Material>();

        Renderer r = GetComponent<Renderer>();
        if (r != null)
        {
            defaultMaterials.Add(r.material);   //Legacy code, better to add through AddRendererMaterial
            // Reset color on drop, taken from the first renderer material; stays the default Color
            // when there is no Renderer.
            defaultColor = defaultMaterials[0].color;
        }
    }

    /// <summary>
    /// An object that anyone owns, including the local user, cannot be grabbed again until
    /// ownership is dropped.
    /// </summary>
    public bool IsGrabbable() => ownerUserID == -1; // true if unowned

    #region Highlighting
    public void Highlight(Color userColor)
    {
        // Guard keeps repeated per-frame calls from creating more than one highlight object.
        if (highlightObject == null) RPCSetObjectHighlight(userColor);
    }

    public void Unhighlight()
    {
        if (highlightObject != null) RPCRemoveObjectHighlight();
    }

    public void RPCSetObjectHighlight(Color userColor)
    {
        Debug.Log("SetObjectHighlight");

        highlightObject = new GameObject("Test highlightObject");
    }

    public void RPCRemoveObjectHighlight()
    {
        Debug.Log("RemoveObjectHighlight");
        Destroy(highlightObject);
    }
    #endregion

    /// <summary>
    /// Makes the given user the owner of the object and applies the user's color.
    /// </summary>
    public virtual bool SetOwner(int UserID, Color userColor)
    {
        // Ownership is applied locally without a check, so callers always see success.
        RPCSetObjectOwner(UserID, userColor);
        return true;
    }

    /// <summary>
    /// Drops the ownership of the object and resets its color.
    /// </summary>
    public virtual bool DropOwnership(bool confirmed = false)
    {
        RPCSetObjectOwner(-1);
        return true;
    }

    /// <summary>
    /// Passing the stored default color lets an unowned object return to its original look.
    /// </summary>
    public void RPCSetObjectOwner(int UserID) => RPCSetObjectOwner(UserID, defaultColor);

    /// <summary>
    /// Transfers the ownership of the object to a new user and updates the color.
    /// </summary>
    public virtual void RPCSetObjectOwner(int UserID, Color userColor)
    {
        // Setting -1 here is what makes IsGrabbable true again.
        ownerUserID = UserID;
        foreach (Material m in defaultMaterials)
        {
            m.color = userColor;
        }
    }

    public void AddRendererMaterial(Material material)
    {
        defaultMaterials.Add(material);
    }
}
