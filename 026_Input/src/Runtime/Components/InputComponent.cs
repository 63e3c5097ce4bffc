using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
	/// <summary>
	/// Base class for the Input Module components. Validates that the game object with the component is set up correctly with the required components.
	/// </summary>
	public abstract class InputComponent : MonoBehaviour
	{
		[SerializeField]
		[HideInInspector]
		protected bool UIObject;

		string componentName = null;

		internal static Camera MainCamera
		{
			get
			{
				if (Camera.main == null)
				{
					Debug.LogWarning("No main camera found, input components will use the currently rendering camera instead.");
					return Camera.current;
				}

				return Camera.main;
			}
		}

		/// <summary>
		/// Gets the original position before any input module interactions were made.
		/// </summary>
		public Vector3 OriginalPosition { get; set; }

		/// <summary>
		/// Gets the original rotation before any input module interactions were made.
		/// </summary>
		public Quaternion OriginalRotation { get; set; }

		/// <summary>
		/// Checks if the object is a UI component and sets the UIObject field correspondingly.
		/// </summary>
		public void ValidateIfUIObject()
		{
			UIObject = (gameObject.layer == LayerMask.NameToLayer("UI") || transform is RectTransform);
		}

		protected virtual void Reset()
		{
			ValidateIfUIObject();
			componentName = GetType().Name;
			ValidateEventSystem();

			if (UIObject)
			{
				ValidateCanvas();
			}
			else
			{
				Validate3DCollider();
			}
		}

		protected void ValidatePhysicsRaycaster()
		{
			if (!UIObject)
			{
				PhysicsRaycaster[] raycasters = MainCamera.GetComponents<PhysicsRaycaster>();
				PhysicsRaycaster raycaster = null;
				for (int i = 0; i < raycasters.Length; i++)
				{
					if (!(raycasters[i] is Physics2DRaycaster))
					{
						raycaster = raycasters[i];
					}
				}

				if (!raycaster)
				{
					MainCamera.gameObject.AddComponent<PhysicsRaycaster>();
				}
				else if (!raycaster.enabled)
				{
					raycaster.enabled = true;
				}
			}
		}

		protected virtual void Start()
		{
			OriginalPosition = transform.position;
			OriginalRotation = transform.rotation;
		}

		private void OnEnable()
		{
			ValidateIfUIObject();
		}

		private void ValidateEventSystem()
		{
			EventSystem eventSystem = FindObjectOfType<EventSystem>();
			if (!eventSystem || !eventSystem.enabled)
			{
				Debug.LogWarningFormat("No active EventSystem game object found in scene, {0} needs one. Add one from UI/Event System.", componentName);
			}
			else
			{
				BaseInputModule currentInputModule = eventSystem.GetComponent<BaseInputModule>();
				if (!currentInputModule)
				{
					eventSystem.gameObject.AddComponent<StandaloneInputModule>();
				}
				else if (!currentInputModule.enabled)
				{
					currentInputModule.enabled = true;
				}
			}
		}

		private void ValidateCanvas()
		{
			Canvas canvas = gameObject.GetComponentInParent<Canvas>();
			if (!canvas)
			{
				Debug.LogWarningFormat("No canvas found on {0}.", gameObject.name);
				return;
			}

			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				Debug.LogWarningFormat("Canvas render mode is set to \"Screen Space - Overlay\" on {0}, it has to be set to \"World\" or \"Camera\" for {1} to function.", 
					gameObject.name, componentName);
			}
		}

		private void Validate3DCollider()
		{
			Collider collider = gameObject.GetComponent<Collider>();
			if (!collider)
			{
				gameObject.AddComponent<BoxCollider>();
			}
			else if (!collider.enabled)
			{
				collider.enabled = true;
			}
		}
	}
}
