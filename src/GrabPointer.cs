/*
 * A Unity component that casts a short ray from an origin transform and puts a cursor at the hit
 * point, or at a fixed length when nothing is hit, so that VRTK touch and grab act at that cursor
 * rather than at the controller. OnEnable builds a container holding a tracer and the cursor, plus
 * a separate interactor with a trigger sphere and a kinematic attach body. After the end of that
 * frame it points the VRTK_Pointer origin, the touch collider container and the grab attach point
 * at these objects. Each Update casts the ray and moves the cursor, and each FixedUpdate moves the
 * interactor onto the cursor. While an object is held, its layers are saved and set to Ignore
 * Raycast, and the ray shortens to grabLength; release or disable gives the layers back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using VRTK;

public class GrabPointer : MonoBehaviour
{
	[Header("General Settings")]
	public float standardLength = 0.25f;
	public float grabLength = 0.1f;
	[Tooltip("The cursor will be rotated to match the angle of the target surface if this is true, if it is false then the pointer cursor will always be horizontal.")]
	public bool cursorMatchTargetRotation;
	[Tooltip("The scale factor to scale the pointer tracer object by.")]
	public float scaleFactor = 0.002f;
	[Tooltip("The scale multiplier to scale the pointer cursor object by in relation to the `Scale Factor`.")]
	public float cursorScaleMultiplier = 25f;
	public Color pointerColor;
	/// <summary>
	/// When true and the same object has an enabled VRTK_Pointer, that pointer's customOrigin
	/// becomes the hit point.
	/// </summary>
	public bool useAsPointerOrigin = true;

	[Header("Tracer Settings")]
	public bool showTracer = false;
	/// <summary>
	/// Fraction of the tracer's length that is trimmed off: with a length of 0.25 and 0.01 here,
	/// the tracer's z scale is 0.2475.
	/// </summary>
	public float tracerLengthOffset = 0.01f;

	[Header("Custom Objects")]
	[Tooltip("A custom game object to use as the appearance for the pointer cursor. If this is empty then a Sphere primitive will be created and used.")]
	public GameObject customCursor;
	public Transform customOrigin;

	[HideInInspector]
	public float pointerLength;

	protected GameObject actualContainer;
	protected GameObject actualHitPoint;
	protected GameObject actualCursor;
	protected GameObject actualTracer;
	protected GameObject objectInteractor;
	protected GameObject objectInteractorAttachPoint;
	protected GameObject objectInteractorCollider;
	protected Transform actualOrigin;
	/// <summary>
	/// Cursor facing stored at grab time and used while the ray hits nothing; zero means nothing is
	/// stored.
	/// </summary>
	protected Vector3 savedForward = Vector3.zero;
	/// <summary>
	/// Reset to a default hit, whose transform is null, whenever the ray misses.
	/// </summary>
	protected RaycastHit destinationHit;

	protected VRTK_InteractGrab grab;
	protected VRTK_InteractTouch touch;
	protected GameObject grabbedObject;
	/// <summary>
	/// Layer of every object under the held object, recorded at grab time; null while nothing is
	/// held.
	/// </summary>
	protected Dictionary<GameObject, LayerMask> savedLayers = null;
	protected bool grabbed = false;
	protected Material defaultMaterial;

	public float MaximumLength
	{
		get
		{
			// With the defaults, this is 0.1 while grabbed and 0.25 otherwise.
			return (grabbed ? grabLength : standardLength);
		}
	}

	public virtual void SetDefaultLength(float defaultLength)
	{
		standardLength = defaultLength;
	}


	public virtual void SetGrabLength(float grabLength)
	{
		this.grabLength = grabLength;
	}


	public virtual void ResetPointerObjects()
	{
		DestroyPointerObjects();
		// Destroy only takes effect at the end of the frame, but DestroyPointerObjects nulls the
		// references, so the objects are rebuilt at once.
		CreatePointerObjects();
	}

	protected virtual void Awake()
	{
		VRTK_SDKManager.AttemptAddBehaviourToToggleOnLoadedSetupChange(this);
	}
	

	protected virtual void OnEnable()
	{
		defaultMaterial = Resources.Load("GrabPointerMaterial") as Material;
		// The ray is cast from customOrigin when one is given, otherwise from this object.
		actualOrigin = (customOrigin == null ? this.transform : customOrigin);
		CreatePointerObjects();
		grabbed = false;
		grab = GetComponent<VRTK_InteractGrab>();
		// These events set and clear the held object, which changes both the ray length and the
		// layers.
		grab.ControllerStartGrabInteractableObject += ObjectGrabbed;
		grab.ControllerStartUngrabInteractableObject += ObjectUngrabbed;
		touch = GetComponent<VRTK_InteractTouch>();

		// The controller components are rewired after the end of this frame, not during OnEnable.
		StartCoroutine(SetControllerComponents());
	}

	protected virtual IEnumerator SetControllerComponents()
	{
		yield return new WaitForEndOfFrame();

		if (useAsPointerOrigin == true)
		{
			VRTK_Pointer controllerPointer = this.gameObject.GetComponent<VRTK_Pointer>();

			if (controllerPointer != null && controllerPointer.enabled == true)
			{
				controllerPointer.enabled = false;
				controllerPointer.customOrigin = null;
				// The VRTK pointer then casts from this cursor's hit point rather than from the
				// controller.
				controllerPointer.customOrigin = actualHitPoint.transform;
				controllerPointer.enabled = true;
				if (controllerPointer.pointerRenderer != null && controllerPointer.pointerRenderer.enabled == true)
				{
					controllerPointer.pointerRenderer.ResetPointerObjects();
				}
			}
		}

		if (touch != null && touch.enabled == true)
		{
			touch.enabled = false;
			// Touch then uses the interactor's trigger sphere, which UpdateObjectInteractor keeps
			// on the cursor.
			touch.customColliderContainer = objectInteractorCollider;
			touch.enabled = true;
		}

		if (grab != null && grab.enabled == true)
		{
			grab.enabled = false;
			grab.ForceControllerAttachPoint(null);
			// Grabbed objects are then joined to the kinematic attach body at the cursor, not to
			// the controller.
			grab.ForceControllerAttachPoint(objectInteractorAttachPoint.GetComponent<Rigidbody>());
			grab.enabled = true;
		}
	}

	protected virtual void OnDisable()
	{
		DestroyPointerObjects();
		// The component is looked up again here rather than read from the grab field.
		VRTK_InteractGrab grab = GetComponent<VRTK_InteractGrab>();
		if (grab != null)
		{
			grab.ControllerStartGrabInteractableObject -= ObjectGrabbed;
			grab.ControllerStartUngrabInteractableObject -= ObjectUngrabbed;
		}
		// A held object gets its own layers back, as its release is no longer heard.
		if (grabbedObject != null)
		{
			ForgetGrabbedObject();
		}
	}

	protected virtual void OnDestroy()
	{
		VRTK_SDKManager.AttemptRemoveBehaviourToToggleOnLoadedSetupChange(this);
	}

	protected virtual void Update()
	{
		// Layers are updated first, so children added to the held object are already on Ignore
		// Raycast before this frame's ray is cast.
		UpdateObjectLayers();
		pointerLength = CastRayForward();
		UpdatePointerObjects(pointerLength);
	}

	protected virtual void FixedUpdate()
	{
		// The interactor follows the cursor on the physics step, which its trigger and attach body
		// use.
		UpdateObjectInteractor();
	}

	protected virtual void CreatePointerObjects()
	{
		//Create the Container
		if (actualContainer == null)
		{
			// The container has an identity local transform under this object, so the hit point's
			// local z is a distance along this object's forward axis.
			actualContainer = new GameObject(ObjectName("Container"));
			actualContainer.transform.SetParent(this.transform);
			actualContainer.transform.localPosition = Vector3.zero;
			actualContainer.transform.localRotation = Quaternion.identity;
			actualContainer.transform.localScale = Vector3.one;
		}

		CreateTracer();
		CreateCursor();

		CreateObjectInteractor();
	}

	protected virtual void CreateCursor()
	{
		if (actualCursor == null)
		{
			actualHitPoint = new GameObject(ObjectName("HitPoint"));
			actualHitPoint.transform.SetParent(actualContainer.transform);
			if (customCursor != null)
			{
				// A customCursor with a rootCount of 0 is a prefab asset outside any loaded scene
				// and is cloned; an object already in a scene is used as it is.
				if (customCursor.scene.rootCount == 0)
				{
					actualCursor = Instantiate(customCursor);
				}
				else
				{
					actualCursor = customCursor;
				}
			}
			else
			{
				actualCursor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			}
			// The cursor's collider, if it has one, is made a trigger, and it is given a kinematic
			// body and the Ignore Raycast layer. This keeps it from pushing objects and from
			// blocking the pointer ray.
			Collider cursorCollider = actualCursor.GetComponentInChildren<Collider>();
			if (cursorCollider != null)
				cursorCollider.isTrigger = true;

			Rigidbody rigidBody = actualCursor.AddComponent<Rigidbody>();
			rigidBody.isKinematic = true;

			SetLayers(actualCursor, LayerMask.NameToLayer("Ignore Raycast"));
			SetupMaterialRenderer(actualCursor);

			actualCursor.transform.name = ObjectName("Cursor");
			actualCursor.transform.SetParent(actualHitPoint.transform);
		}
	}

	protected virtual void CreateTracer()
	{
		if (actualTracer == null)
		{
			// The tracer cube gets the same trigger, kinematic body and Ignore Raycast treatment
			// as the cursor, but only its own layer is set, not those of its children.
			actualTracer = GameObject.CreatePrimitive(PrimitiveType.Cube);
			actualTracer.GetComponent<BoxCollider>().isTrigger = true;

			Rigidbody rigidBody = actualTracer.AddComponent<Rigidbody>();
			rigidBody.isKinematic = true;

			actualTracer.layer = LayerMask.NameToLayer("Ignore Raycast");
			SetupMaterialRenderer(actualTracer);

			actualTracer.transform.name = ObjectName("Tracer");
			actualTracer.transform.SetParent(actualContainer.transform);
		}
	}

	protected virtual void CreateIndicator()
	{
		
	}

	protected virtual void CreateObjectInteractor()
	{
		// There is no null check here, so each call makes a new interactor; DestroyPointerObjects
		// removes the old one first.
		objectInteractor = new GameObject(ObjectName("ObjectInteractor"));
		// It is parented to this object rather than to the container, and its position is copied
		// from the cursor in FixedUpdate.
		objectInteractor.transform.SetParent(this.transform);
		objectInteractor.transform.localPosition = Vector3.zero;
		objectInteractor.layer = LayerMask.NameToLayer("Ignore Raycast");

		objectInteractorCollider = new GameObject(ObjectName("ObjectInteractor_Collider"));
		objectInteractorCollider.transform.SetParent(objectInteractor.transform);
		objectInteractorCollider.transform.localPosition = Vector3.zero;
		objectInteractorCollider.layer = LayerMask.NameToLayer("Ignore Raycast");
		SphereCollider objectInteractorColliderCollider = objectInteractorCollider.AddComponent<SphereCollider>();
		objectInteractorColliderCollider.isTrigger = true;

		objectInteractorAttachPoint = new GameObject(ObjectName("ObjectInteractor_AttachPoint"));
		objectInteractorAttachPoint.transform.SetParent(objectInteractor.transform);
		objectInteractorAttachPoint.transform.localPosition = Vector3.zero;
		objectInteractorAttachPoint.layer = LayerMask.NameToLayer("Ignore Raycast");
		Rigidbody objectInteractorAttachBody = objectInteractorAttachPoint.AddComponent<Rigidbody>();
		// The attach body is kinematic and cannot rotate, so it only follows the cursor.
		objectInteractorAttachBody.isKinematic = true;
		objectInteractorAttachBody.freezeRotation = true;
		objectInteractorAttachBody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
	}

	protected virtual string ObjectName(string name)
	{
		// For example, "Cursor" becomes "GrabPointer_Cursor".
		return "GrabPointer_" + name;
	}


	protected virtual void SetupMaterialRenderer(GameObject givenObject)
	{
		if (givenObject != null)
		{
			// Every renderer on the object and its children gets shadows turned off and
			// defaultMaterial.
			foreach(Renderer renderer in givenObject.GetComponentsInChildren<Renderer>())
			{
				renderer.shadowCastingMode = ShadowCastingMode.Off;
				renderer.receiveShadows = false;
				renderer.material = defaultMaterial;
			}

			ColorSetter.SetColorRecursive(givenObject, pointerColor, null, true);
		}
	}

	public virtual void DestroyPointerObjects()
	{
		if (actualContainer != null)
			Destroy(actualContainer);
		if (objectInteractor != null)
			Destroy(objectInteractor);
		// Destroy takes effect at the end of the frame, so the references are dropped now for
		// CreatePointerObjects to build new ones.
		actualContainer = null;
		actualCursor = null;
		actualTracer = null;
	}

	protected virtual float CastRayForward()
	{
		RaycastHit hit;

		// A hit at exactly MaximumLength counts as a miss. With grabLength 0.1 while holding, a
		// hit at 0.06 returns 0.06, and no hit returns 0.1.
		if (Physics.Raycast(actualOrigin.position, actualOrigin.forward, out hit, MaximumLength) && hit.distance < MaximumLength)
		{
			destinationHit = hit;
			return hit.distance;
		}
		destinationHit = new RaycastHit();
		return MaximumLength;
	}

	protected virtual void UpdatePointerObjects(float tracerLength)
	{
		if (actualContainer != null)
		{
			// The cursor sits at the ray's distance; after a miss, that is the full MaximumLength.
			actualHitPoint.transform.localPosition = new Vector3(0f, 0f, tracerLength);
			// With the defaults, each axis scales to 0.002 × 25 = 0.05.
			actualCursor.transform.localScale = Vector3.one * (scaleFactor * cursorScaleMultiplier);

			if (showTracer == true && actualTracer != null)
			{
				// The tracer is centred at about half the length, so the cube spans from the
				// container to the hit point: a length of 0.25 puts it near 0.125.
				float tracerPosition = tracerLength / 2.0001f;
				actualTracer.transform.localPosition = Vector3.forward * tracerPosition;
				actualTracer.transform.localScale = new Vector3(scaleFactor, scaleFactor, tracerLength - (tracerLengthOffset * tracerLength));
			}

			if (cursorMatchTargetRotation == true)
			{
				if (destinationHit.transform != null)
				{
					// The cursor's forward axis points into the surface, opposite its normal.
					actualCursor.transform.forward = -destinationHit.normal;
				}
				else if (savedForward != Vector3.zero)
				{
					// While the ray hits nothing, the facing saved at grab time is kept, if there
					// is one.
					actualCursor.transform.forward = savedForward;
				}
				else
				{
					actualCursor.transform.forward = actualOrigin.forward;
				}
			}
		}
	}

	protected virtual void UpdateObjectInteractor()
	{
		if (objectInteractor != null)
		{
			objectInteractor.transform.position = actualCursor.transform.position;
			// The trigger sphere is made 5% larger than the cursor in world scale: 0.05 becomes
			// 0.0525.
			SharedMethods.SetGlobalScale(objectInteractorCollider.transform, actualCursor.transform.lossyScale * 1.05f);

			// The attach point is active only while grab is enabled, and the collider only while
			// touch is enabled.
			if (grab != null && objectInteractorAttachPoint.activeSelf != grab.enabled)
			{
				objectInteractorAttachPoint.SetActive(grab.enabled);
			}
			if (touch != null && objectInteractorCollider.activeSelf != touch.enabled)
			{
				objectInteractorCollider.SetActive(touch.enabled);
			}
		}
	}

	protected virtual void ObjectTouched(object sender, ObjectInteractEventArgs e)
	{

	}

	protected virtual void ObjectUntouched(object sender, ObjectInteractEventArgs e)
	{

	}

	protected virtual void ObjectGrabbed(object sender, ObjectInteractEventArgs e)
	{
		if (cursorMatchTargetRotation == true)
		{
			// The cursor facing is saved only when it follows surfaces, for use in
			// UpdatePointerObjects.
			savedForward = actualCursor.transform.forward;
		}

		grabbedObject = e.target;
		// The layers must be saved before SetLayers overwrites them, or the release would restore
		// Ignore Raycast.
		savedLayers = GetLayers(grabbedObject);
		SetLayers(e.target, LayerMask.NameToLayer("Ignore Raycast"));
		grabbed = true;
	}

	protected virtual void ObjectUngrabbed(object sender, ObjectInteractEventArgs e)
	{
		if (cursorMatchTargetRotation == true)
		{
			savedForward = Vector3.zero;
		}

		// Releases of any object other than the one recorded at grab are ignored.
		if (e.target == grabbedObject)
		{
			ForgetGrabbedObject();
		}
	}

	// Gives the held object its own layers back and drops what was saved at its grab.
	protected virtual void ForgetGrabbedObject()
	{
		SetLayers(grabbedObject, savedLayers);
		grabbedObject = null;
		grabbed = false;
		savedLayers = null;
	}

	protected virtual void UpdateObjectLayers()
	{
		if (grabbed == true && grabbedObject != null && savedLayers != null)
		{
			// Children are listed including inactive ones; a child offered to savedLayers with its
			// current layer is switched to Ignore Raycast only when the add returns true.
			Transform[] transforms = grabbedObject.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < transforms.Length; i++)
			{
				if (SharedMethods.AddDictionaryValue<GameObject, LayerMask>(savedLayers, transforms[i].gameObject, transforms[i].gameObject.layer, false))
				{
					transforms[i].gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
				}
			}
		}
	}

	public virtual Dictionary<GameObject, LayerMask> GetLayers(GameObject parent)
	{
		Dictionary<GameObject, LayerMask> layers = new Dictionary<GameObject, LayerMask>();
		// Maps the parent and every descendant, inactive ones included, to its current layer.
		Transform[] transforms = parent.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			SharedMethods.AddDictionaryValue<GameObject, LayerMask>(layers, transforms[i].gameObject, transforms[i].gameObject.layer, false);
		}
		return layers;
	}

	public void SetLayers(GameObject parent, int newLayer)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].gameObject.layer = newLayer;
		}
	}

	/// <summary>
	/// Objects that are missing from the map keep their current layer.
	/// </summary>
	public void SetLayers(GameObject parent, Dictionary<GameObject, LayerMask> newLayers)
	{
		Transform[] transforms = parent.GetComponentsInChildren<Transform>(true);
		LayerMask newLayer;
		for (int i = 0; i < transforms.Length; i++)
		{
			if (newLayers.TryGetValue(transforms[i].gameObject, out newLayer))
			{
				transforms[i].gameObject.layer = newLayer;
			}
		}
	}
}
