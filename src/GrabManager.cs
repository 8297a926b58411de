/*
 * Drives a keyboard and mouse grab tool. Holding the activation key shows a laser from this
 * transform, the laser highlights grabbable objects it hits, and the grab key claims one through
 * GrabbableObject.SetOwner. While an object is held, it stays at a fixed offset from this
 * transform, arrow keys rotate or scale it, and the grab key drops it. Update,
 * ActivateLaserPointer and TestForObjectHit share the laser and selection fields each frame, and
 * UserInfo replaces the user's id and color.
 */
using UnityEngine;

public class GrabManager : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class changes the mode after initialization.
    /// </summary>
    GrabMode grabMode = GrabMode.ManualRotation;
    // Manual Rotation
    public float degreeOfRotation = 10f;
    // Manual Scale
    public float scaleFactor = 0.1f;

    public KeyCode activationKey = KeyCode.Space;
    public KeyCode grabKey = KeyCode.Mouse0;
    public KeyCode rotateLeft = KeyCode.LeftArrow;
    public KeyCode rotateRight = KeyCode.RightArrow;
    public KeyCode scaleUp = KeyCode.UpArrow;
    public KeyCode scaleDown = KeyCode.DownArrow;

    public float laserPointerMaxLength = 50f;

    Color tshirtColor;
    Transform selection;
    Transform grabbedObject;
    Vector3 grabbedObjectPosition;
    /// <summary>
    /// Passed to SetOwner as the claiming user; UserInfo sets it.
    /// </summary>
    public int localUserID;
    LineRenderer laserPointer;
    Vector3 laserStartPosition;
    Vector3 laserEndPosition;

    private void Start()
    {
        // The laser and highlight use red until UserInfo supplies the user's color. It has to be
        // set before InitializeLaserPointer copies it into the material.
        tshirtColor = Color.red;
        InitializeLaserPointer();
    }

    void Update()
    {
        if (grabbedObject == null)
        {
            if (Input.GetKey(activationKey))
            {
                ActivateLaserPointer();
            }
            else
            {
                DeactivateLaserPointer();
            }
            // Returning here keeps the grab key press that just grabbed an object in
            // TestForObjectHit from also dropping it in the same frame.
            return;
        }

        if (grabbedObject != null)
        {
            if (Input.GetKeyDown(grabKey))
            {
                DropObject();
                return;
            }

            ActivateLaserPointer();

            switch (grabMode)
            {
                case GrabMode.ManualRotateAroundGrabPoint:
                    break;

                case GrabMode.ManualRotation:
                    // Re-applies the offset captured in ConfirmedGrab, so the object follows this
                    // transform as it moves and turns.
                    grabbedObject.position = transform.TransformPoint(grabbedObjectPosition);

                    if (Input.GetKeyDown(rotateRight))
                    {
                        Rotate(degreeOfRotation);
                    }

                    if (Input.GetKeyDown(rotateLeft))
                    {
                        Rotate(-degreeOfRotation);
                    }

                    if (Input.GetKeyDown(scaleUp))
                    {
                        Scale(scaleFactor);
                    }

                    if (Input.GetKeyDown(scaleDown))
                    {
                        Scale(-scaleFactor);
                    }
                    break;

                default: break;
            }
        }
    }

    void InitializeLaserPointer()
    {
        // Requires a LineRenderer on this GameObject. Both points stay at the origin until the
        // laser is first drawn.
        laserPointer = gameObject.GetComponent<LineRenderer>();

        Vector3[] initLaserPositions = new Vector3[] { Vector3.zero, Vector3.zero };
        laserPointer.SetPositions(initLaserPositions);
        laserPointer.startWidth = 0.05f;

        laserPointer.material.color = tshirtColor;
    }

    void ActivateLaserPointer()
    {
        laserPointer.enabled = true;

        // The laser starts half a unit below this transform's origin, measured in its local space.
        laserStartPosition = transform.TransformPoint(new Vector3(0, -0.5f, 0));
        Ray ray = new Ray(laserStartPosition, transform.forward);
        
        // The default end is the full length, for example 50 units straight ahead. Any collider
        // hit by this unmasked raycast shortens it, even one that is not grabbable.
        laserEndPosition = laserStartPosition + laserPointerMaxLength * transform.forward;
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, laserPointerMaxLength))
        {
            laserEndPosition = hit.point;
        }

        laserPointer.SetPosition(0, laserStartPosition);
        laserPointer.SetPosition(1, laserEndPosition);

        if (grabbedObject == null)
        {
            // Selection and grabbing are only tested while nothing is held.
            TestForObjectHit(ray);
        }
    }

    void TestForObjectHit(Ray ray)
    {
        NetworkManager_OLD m = NetworkManager_OLD.instance;

        // With any held assemblies the default grabbing mask is used; otherwise the grabbed-object
        // mask is used.
        LayerMask layerMask = m.heldAssemblies.Count > 0 ? m.layerMaskObjectGrabbingDefault : m.layerMaskGrabbedObject;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, laserPointerMaxLength, layerMask))
        {
            Transform s = hit.transform;
            // A hit that is not grabbable, such as an object that already has an owner, falls
            // through and clears the selection just like a miss.
            if(ObjectIsGrabbable(s))
            {
                // Moving straight onto another object clears the old one's highlight.
                if (selection != null && selection != s)
                {
                    RemoveObjectHighlight(selection);
                }
                selection = s;
                // Called every frame while the laser points at the object;
                // GrabbableObject.Highlight only builds a highlight when none exists.
                HighlightObject(selection);
                
                if(Input.GetKeyDown(grabKey))
                {
                    GrabObject(selection);
                }

                return;
            }
        }

        if(selection != null)
        {
            RemoveObjectHighlight(selection);
            selection = null;
        }
    }

    bool ObjectIsGrabbable(Transform _selection)
    {
        bool grabbable = false;
        GrabbableObject g = _selection.GetComponent<GrabbableObject>();
        if (g != null)
        {
            grabbable = g.IsGrabbable();
        }
        return grabbable;
    }

    void HighlightObject(Transform _selection)
    {
        _selection.GetComponent<GrabbableObject>().Highlight(tshirtColor);
    }

    /// <summary>
    /// Grabs the current selection without claiming ownership through SetOwner. With no selection,
    /// ConfirmedGrab does nothing.
    /// </summary>
    public void GrabObject()
    {
        ConfirmedGrab(selection);
    }

    /// <summary>
    /// Grab the input transform.
    /// Usually the inputted transform is the result of raycasting a controller.
    /// </summary>
    void GrabObject(Transform _selection)
    {
        // The grab only happens if the object accepts the owner. The base GrabbableObject always
        // returns true, and an override returning false leaves the object ungrabbed.
        if (_selection.GetComponent<GrabbableObject>().SetOwner(localUserID, tshirtColor))
        {
            ConfirmedGrab(_selection);
        }
    }

    /// <summary>
    /// Set the input object as the grabbed object.
    /// </summary>
    void ConfirmedGrab(Transform _selection)
    {
        if (_selection == null) return;

        grabbedObject = _selection;
        // Stores the object's position in this transform's local space, so an object 2 units ahead
        // stays 2 units ahead as this transform turns.
        grabbedObjectPosition = transform.InverseTransformPoint(grabbedObject.position);
    }

    /// <summary>
    /// Confirm dropping the grabbed object.
    /// </summary>
    void DropObject()
    {
        // If DropOwnership returns false, the object stays held and the next grab key press tries
        // again.
        if (grabbedObject != null && grabbedObject.GetComponent<GrabbableObject>().DropOwnership(false))
        {
            grabbedObject = null;
        }
    }

    void RemoveObjectHighlight(Transform _selection)
    {
        _selection.GetComponent<GrabbableObject>().Unhighlight();
    }

    void DeactivateLaserPointer()
    {
        laserPointer.enabled = false;
    }

    #region Interaction functions

    public void Rotate(float degrees)
    {
        if (grabbedObject != null)
        {
            // eulerAngles are world angles, so each press turns the object by degreeOfRotation (10
            // by default) around the world up axis.
            grabbedObject.eulerAngles += new Vector3(0, degrees, 0);
        }
    }

    public void Scale(float factor)
    {
        if (grabbedObject != null)
        {
            // Scales in proportion; at 0.1 a scale of 1 becomes 1.1, and presses down shrink it
            // without ever reaching zero.
            grabbedObject.localScale *= 1 + factor;
        }
    }

    #endregion

    /// <summary>
    /// Uses laserPointer, so it must run after Start has initialized it. The new color also becomes
    /// the highlight color and the one passed to SetOwner.
    /// </summary>
    public void UserInfo(int id, Color color)
    {
        localUserID = id;
        tshirtColor = color;

        laserPointer.material.color = color;
    }

    /// <summary>
    /// Only ManualRotation has behaviour in Update. ManualRotateAroundGrabPoint does nothing, and
    /// FullGrab falls to the default case.
    /// </summary>
    enum GrabMode
    {
        FullGrab,
        ManualRotation,
        ManualRotateAroundGrabPoint
    }
}
