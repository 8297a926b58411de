/*
 * Tracks which other parts carrying this same component overlap this part's triggers, and colours
 * both sides by role. A part with detection on lights in the primary colour. A part without
 * detection that touches at least one detecting part lights in the secondary colour, and any other
 * part is unhighlighted. Each enter or exit is mirrored onto the other part, so the two parts'
 * lists stay symmetric, and every change recomputes the highlight of this part and its neighbours.
 * The highlighter must be assigned before the component is enabled, because OnEnable uses it at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CollisionDetection : MonoBehaviour
{
    /// <summary>
    /// Kept symmetric: an entry here means this part is also in that entry's list, because each
    /// Process call repeats itself on the other side. Contains checks prevent duplicates.
    /// </summary>
    public List<CollisionDetection> collidingObjects = new List<CollisionDetection>();
    [SerializeField]
    private bool detect = true;
    public OutlineHighlighter highlighter;
    public Color primaryColliderColor;
    public Color secondaryColliderColor;

    /// <summary>
    /// The setter refreshes this part's highlight, and with it those of its non-detecting neighbours.
    /// </summary>
    public virtual bool Detect
    {
        get { return detect; }
        set
        {
            // The field is written before UpdateHighlight runs, so the recomputation sees the new
            // role.
            detect = value;
            UpdateHighlight();
        }
    }

    public bool IsColliding()
    {
        return collidingObjects != null && collidingObjects.Count > 0;
    }
    public bool IsSecondary()
    {
        // True when any neighbour detects, which is the condition for taking the secondary colour;
        // an empty list gives false.
        return collidingObjects.Any(co => co.Detect);
    }
    protected virtual void OnEnable()
    {
        // Initialising and then clearing means the part starts unlit every time it is enabled.
        highlighter.Initialise(Color.red);
        highlighter.Unhighlight();
    }
    protected virtual void OnDisable()
    {
        highlighter.Unhighlight();
        
    }
    private void OnTriggerEnter(Collider other)
    {
        ProcessEnterCollision(other.gameObject);
    }
    private void OnTriggerStay(Collider other)
    {
        return;
    }
    private void OnTriggerExit(Collider other)
    {
        ProcessExitCollision(other.gameObject);
    }

    private void OnCollisionEnter(Collision collision)
    {
        return;
    }

    private void OnCollisionStay(Collision collision)
    {
        return;
    }

    private void OnCollisionExit(Collision collision)
    {
        return;
    }
    /// <summary>
    /// The part is found by searching upward from the hit object, so a child collider counts for
    /// its parent part. The Contains guard ends the mutual call: when A meets B, A adds B, updates,
    /// and calls B; B adds A, updates, and calls A; A already lists B and stops.
    /// </summary>
    public virtual void ProcessEnterCollision(GameObject collidingObject)
    {
        CollisionDetection collider = GetCollisionDetectionScript(collidingObject);

        if (collider != null && !collidingObjects.Contains(collider))
        {
            collidingObjects.Add(collider);

            UpdateHighlight();

            collider.ProcessEnterCollision(gameObject);
        }
    }

    /// <summary>
    /// Mirrors the exit the same way, and stops once both lists have dropped each other.
    /// </summary>
    public virtual void ProcessExitCollision(GameObject collidingObject)
    {
        CollisionDetection collider = GetCollisionDetectionScript(collidingObject);

        if (collider != null && collidingObjects.Contains(collider))
        {
            collidingObjects.Remove(collider);

            UpdateHighlight();

            collider.ProcessExitCollision(gameObject);
        }
    }
    protected virtual CollisionDetection GetCollisionDetectionScript(GameObject gameObject)
    {
        return gameObject.GetComponentInParent<CollisionDetection>();
    }
    /// <summary>
    /// Three cases. With nothing overlapping, the part is unlit. A detecting part takes the primary
    /// colour and lights its non-detecting neighbours as secondary. A non-detecting part takes the
    /// secondary colour only if some neighbour detects, and unlights non-detecting neighbours that
    /// touch no detecting part.
    /// </summary>
    public virtual void UpdateHighlight()
    {
        if (IsColliding())
        {
            if (detect)
            {
                SetPrimaryHighlight();
                foreach (CollisionDetection c in collidingObjects)
                {
                    if (!c.Detect)
                    {
                        c.SetSecondaryHighlight();
                    }
                    
                }
            }
            else
            {
                bool hasPrimaryCollider = false;
                foreach (CollisionDetection c in collidingObjects)
                {
                    if (c.Detect)
                    {
                        hasPrimaryCollider = true;
                    }
                    else if(!c.IsSecondary())
                    {
                        c.Unhighlight();
                    }

                }
                if (hasPrimaryCollider)
                {
                    SetSecondaryHighlight();
                } else
                {
                    Unhighlight();
                }
            }
        }
        else
        {
            Unhighlight();
        }
    }
    public virtual void SetPrimaryHighlight()
    {
        highlighter.Highlight(primaryColliderColor);
    }
    public virtual void SetSecondaryHighlight()
    {
        highlighter.Highlight(secondaryColliderColor);
    }
    public virtual void Unhighlight()
    {
        highlighter.Unhighlight();
    }
}
