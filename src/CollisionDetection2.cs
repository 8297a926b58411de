/*
 * The part side of the pairing with CollisionDetector markers. It records the markers whose
 * triggers overlap it and lights in the primary colour while at least one of them reports, through
 * IsCollidingWith, that it is colliding with this part. It does not call back into the marker on
 * enter or exit, because the markers drive those calls. Awake takes the highlighter from the same
 * GameObject when none is set, before OnEnable initialises and clears it. Disabling the part
 * unlights it and breaks every pairing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CollisionDetection2 : MonoBehaviour
{
    /// <summary>
    /// Being listed here is not enough to light the part; see IsColliding.
    /// </summary>
    public List<CollisionDetector> collidingObjects = new List<CollisionDetector>();
    public Color primaryColliderColor = Color.red;
    private OutlineHighlighter highlighter;

    public bool IsColliding()
    {
        // Each marker decides for itself. A grabbed marker, or one that no longer lists this part,
        // does not count. An empty list gives false.
        return collidingObjects.Any(co => co.IsCollidingWith(this));
    }

    public virtual void ProcessEnterCollision(GameObject collidingObject)
    {
        CollisionDetector collider = GetCollisionDetectionScript(collidingObject);

        if (collider != null && !collidingObjects.Contains(collider))
        {
            collidingObjects.Add(collider);

            UpdateHighlight();
        }
    }

    public virtual void ProcessExitCollision(GameObject collidingObject)
    {
        CollisionDetector collider = GetCollisionDetectionScript(collidingObject);

        if (collider != null && collidingObjects.Contains(collider))
        {
            collidingObjects.Remove(collider);

            UpdateHighlight();
        }
    }
    public virtual void SetPrimaryHighlight()
    {
        highlighter.Highlight(primaryColliderColor);
    }
    
    public virtual void Unhighlight()
    {
        highlighter.Unhighlight();
    }

    protected virtual void Awake()
    {
        if(highlighter == null)
        {
            // Runs before OnEnable, which needs the highlighter to be non-null.
            highlighter = GetComponent<OutlineHighlighter>();
        }
    }

    protected virtual void OnEnable()
    {
        highlighter.Initialise(Color.red);
        highlighter.Unhighlight();
    }
    protected virtual void OnDisable()
    {
        highlighter.Unhighlight();
        // Each marker is told too, so none keeps, lights or attaches to a part that is gone.
        StopCollidingWithAll();
    }
    protected virtual void StopCollidingWithAll()
    {
        // Iterates over a copy, because the exit calls below remove entries from collidingObjects
        // during the loop.
        foreach (CollisionDetector collider in new List<CollisionDetector>(collidingObjects))
        {
            if (collider != null)
            {
                collider.ProcessExitCollision(gameObject);
                // This call also clears this side when the marker's exit returned early, for
                // example when the marker is attached to this part and not grabbed.
                ProcessExitCollision(collider.gameObject);
            }
        }
    }
    protected virtual void OnTriggerEnter(Collider other)
    {
        ProcessEnterCollision(other.gameObject);
    }
    protected virtual void OnTriggerStay(Collider other)
    {
        return;
    }
    protected virtual void OnTriggerExit(Collider other)
    {
        ProcessExitCollision(other.gameObject);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        return;
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
        return;
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        return;
    }
    protected virtual CollisionDetector GetCollisionDetectionScript(GameObject gameObject)
    {
        return gameObject.GetComponentInParent<CollisionDetector>();
    }
    protected virtual void UpdateHighlight()
    {
        // Primary colour while any marker counts this part as colliding, otherwise unlit.
        if (IsColliding())
        {
            SetPrimaryHighlight();
        }
        else
        {
            Unhighlight();
        }
    }
}
