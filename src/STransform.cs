/*
 * Holds a transform snapshot as three float arrays so it can be serialized; the Vector3 and
 * Quaternion properties convert to and from those arrays on each access. A snapshot can be taken
 * from or applied to a Unity Transform in local or world space, round-tripped through a Hashtable,
 * and compared with tolerances rather than exact values.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;

[Serializable]
public class STransform
{
    /// <summary>
    /// Returns a new instance on each read, so callers may change it without affecting others.
    /// </summary>
    public static STransform zero
    {
        get
        {
            return new STransform();
        }
    }
    /// <summary>
    /// Each get converts the array anew, so changes must go through the setter to be stored.
    /// </summary>
    public Vector3 Position { get { return position.ToV3(); } set { position = value.ToFA(); } }
    public Quaternion Rotation { get { return rotation.ToQ(); } set { rotation = value.ToFA(); } }
    public Vector3 Scale { get { return scale.ToV3(); } set { scale = value.ToFA(); } }

    public float[] position;
    public float[] rotation;
    public float[] scale;

    /// <summary>
    /// The keys hold the raw arrays. The setter casts each one back, so a missing key leaves that
    /// field null and a value of another type throws.
    /// </summary>
    public virtual Hashtable Data {
        get {
            return new Hashtable
            {
                {"position", position },
                {"rotation", rotation },
                {"scale", scale },
            };
        }
        set {
            position = (float[])value["position"];
            rotation = (float[])value["rotation"];
            scale = (float[])value["scale"];
        }
    }

    public STransform()
    {
        Position = Vector3.zero;
        Rotation = Quaternion.identity;
        Scale = Vector3.one;
    }

    /// <summary>
    /// local reads the local position, rotation and scale; otherwise it reads world position and
    /// rotation plus lossyScale.
    /// </summary>
    public STransform(Transform transform, bool local = false)
    {
        CopyFrom(transform, local);
    }

    public STransform(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Position = position;
        Rotation = rotation;
        Scale = scale;
    }

    public STransform(Hashtable data)
    {
        Data = data;
    }

    public void CopyFrom(Transform transform, bool local = false)
    {
        if (local)
        {
            Position = transform.localPosition;
            Rotation = transform.localRotation;
            Scale = transform.localScale;
        }
        else
        {
            Position = transform.position;
            Rotation = transform.rotation;
            Scale = transform.lossyScale;
        }
    }

    /// <summary>
    /// lossyScale cannot be set, so world-space apply uses the SetGlobalScale extension for scale.
    /// </summary>
    public void ApplyTo(Transform transform, bool local = false)
    {
        if (local)
        {
            transform.localPosition = Position;
            transform.localRotation = Rotation;
            transform.localScale = Scale;
        }
        else
        {
            transform.position = Position;
            transform.rotation = Rotation;
            transform.SetGlobalScale(Scale);
        }
    }

    /// <summary>
    /// Snapshots the transform in the chosen space and compares it using the tolerances below.
    /// </summary>
    public bool Equals(Transform transform, bool local = false)
    {
        STransform compareTransform = new STransform(transform, local);

        return Equals(compareTransform);
    }

    public override bool Equals(object obj)
    {
        if (obj is STransform otherTransform)
        {
            // This is a squared tolerance: positions match if they lie within about 0.00995 units
            // (the square root of 9.9e-05).
            float sqrPositionTollerance = 9.9e-05f;
            if ((Position - otherTransform.Position).sqrMagnitude > sqrPositionTollerance)
            {
                return false;
            }

            // Measured in degrees: rotations up to 1° apart still count as equal.
            float rotationTollerance = 1f;
            if (Quaternion.Angle(Rotation, otherTransform.Rotation) > rotationTollerance)
            {
                return false;
            }

            // Scale reuses the position tolerance, so it too allows a difference of about 0.00995.
            if ((Scale - otherTransform.Scale).sqrMagnitude > sqrPositionTollerance)
            {
                return false;
            }

            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return Position.GetHashCode() ^ Rotation.GetHashCode() ^ Scale.GetHashCode();        
    }

    public override string ToString()
    {

        // Each array is comma-joined, and the three arrays are separated by " \n ".
        return string.Join(", ", position)
                + " \n "
                + string.Join(", ", rotation)
                + " \n "
                + string.Join(", ", scale);


    }
}
