using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
	/// <summary>
	/// Add to a game object to make it drawable by mouse clicks or touches.
	/// </summary>
	[AddComponentMenu("SolvoVex/Input/Drawable")]
	[DisallowMultipleComponent]
	public class Drawable : InputComponent, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		[SerializeField]
		[Tooltip("The width of the pen.")]
		float penWidth = 0.1f;

		readonly string defaultPenShader = "Legacy Shaders/Diffuse";

		[SerializeField]
		[Tooltip("The color to draw. Only used if no material is specified, otherwise has no effect.")]
		Color penColor = Color.black;

		[SerializeField]
		[Tooltip("The material to draw. If none is selected, a material with the legacy diffuse shader and the given color will be used.")]
		Material penMaterial;

		[SerializeField]
		[Tooltip("If the drawings should be persistent, or be cleared every time a new draw is started.")]
		bool persistent = true;

		[SerializeField]
		[Tooltip("The sorting order for the drawings that are made on this Drawable. If drawings are persistent, the first drawing will be rendered at the given sorting order in the layer, and the following drawings will be rendered incrementally.")]
		int sortingOrder = 0;

		Material defaultPenMaterial = null;

		Collider drawableCollider = null;

		protected List<Vector3> drawPositions = new List<Vector3>();
		List<GameObject> pens = new List<GameObject>();
		List<IDrawEventsSubscriber> subscriberList = new List<IDrawEventsSubscriber>();

		/// <summary>
		/// Gets a value indicating whether an object is currently being drawn.
		/// </summary>
		public bool IsDrawing { get; internal set; }

		protected float screenDepth;
		protected LineRenderer currentLineRenderer;
		protected bool reusePreviousPen;
		protected PointerEventData latestEventData;
		protected LineAlignment lineRendererAlignment;

		internal Vector3 LatestDrawPosition
		{
			get
			{
				if (drawPositions != null && drawPositions.Count > 0)
				{
					return drawPositions[drawPositions.Count - 1];
				}
				else
				{
					return Vector3.zero;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether or not multitouch is allowed for all subclasses.
		/// </summary>
		protected virtual bool AllowMultitouch
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets or sets external pointer id to determine whether or not multitouch is supported.
		/// Since it's set externally, but used internally only for drawable objects, we hide it in the docs.
		/// </summary>
		internal int PointerId { get; set; }

		/// <summary>
		/// Event called when the mouse or touch is first pressed down.
		/// </summary>
		/// <param name="eventData">The information about the event.</param>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsDrawing)
			{
				return;
			}

			PointerId = eventData.pointerId;
			latestEventData = eventData;

			if (reusePreviousPen && pens.Count > 0)
			{
				GameObject lastPen = pens[pens.Count - 1];
				currentLineRenderer = lastPen.GetComponent<LineRenderer>();
			}
			else
			{
				CreateNewPen();
			}

			DrawEventManager.OnBeginDraw(gameObject, eventData);
			for (int i = 0; i < subscriberList.Count; i++)
			{
				subscriberList[i].OnBeginDraw(gameObject, eventData);
			}

			IsDrawing = true;
		}

		/// <summary>
		/// Event called every time a mouse or touch is dragged.
		/// </summary>
		/// <param name="eventData">The information about the event.</param>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (currentLineRenderer == null || !IsDrawing)
			{
				return;
			}

			latestEventData = eventData;

			if (AllowMultitouch || PointerId.Equals(eventData.pointerId))
			{
				Vector3 mousePosition = new Vector3(eventData.position.x, eventData.position.y, screenDepth);

				if (UIObject)
				{
					List<RaycastResult> hitList = new List<RaycastResult>();
					EventSystem.current.RaycastAll(eventData, hitList);
					for (int i = 0; i < hitList.Count; i++)
					{
						if (gameObject.Equals(hitList[i].gameObject))
						{
							// Bring the pen a little bit forward in front of the surface.
							Vector3 normalOffset = MainCamera.transform.forward * -0.1f;

							DrawLine(MainCamera.ScreenToWorldPoint(mousePosition) + normalOffset);
							break;
						}
					}
				}
				else
				{
					Ray mouseRay = MainCamera.ScreenPointToRay(mousePosition);

					RaycastHit hit;
					if (drawableCollider != null && drawableCollider.Raycast(mouseRay, out hit, 1000f))
					{
						DrawLine(hit.point);
					}
				}

				DrawEventManager.OnDraw(gameObject, eventData);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnDraw(gameObject, eventData);
				}
			}
		}

		/// <summary>
		/// Event called when a mouse button or touch is released.
		/// </summary>
		/// <param name="eventData">The information about the event.</param>
		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (!IsDrawing)
			{
				return;
			}

			latestEventData = eventData;

			if (AllowMultitouch || PointerId.Equals(eventData.pointerId))
			{
				DrawEventManager.OnEndDraw(gameObject, eventData);
				for (int i = 0; i < subscriberList.Count; i++)
				{
					subscriberList[i].OnEndDraw(gameObject, eventData);
				}

				IsDrawing = false;
			}
		}

		/// <summary>
		/// Adds a subscriber to listen to drawable events.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		/// <returns>True if the subscriber was successfully added, false otherwise.</returns>
		public bool Subscribe(IDrawEventsSubscriber subscriber)
		{
			if (!subscriberList.Contains(subscriber))
			{
				subscriberList.Add(subscriber);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes a subscriber from the drawable events.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		/// <returns>True if the subscriber was successfully removed, false otherwise.</returns>
		public bool Unsubscribe(IDrawEventsSubscriber subscriber)
		{
			return subscriberList.Remove(subscriber);
		}

		/// <summary>
		/// Draws a line in response to a given input.
		/// </summary>
		/// <param name="newPosition">The position to draw to.</param>
		protected virtual void DrawLine(Vector3 newPosition)
		{
			// Prints to the default position, aka. it renders directly on the object.
			AddPositionToLine(newPosition);
		}

		/// <summary>
		/// Clears all the pens from this drawable.
		/// </summary>
		protected void ClearPens()
		{
			// Remove backwards to avoid re-indexing the pens.
			for (int i = pens.Count - 1; i >= 0; i--)
			{
				Destroy(pens[i]);
			}

			pens.Clear();
		}

		/// <summary>
		/// Clears only the current pen and leaves the rest untouched.
		/// </summary>
		protected void ClearCurrentPen()
		{
			if (currentLineRenderer != null)
			{
				GameObject currentPenObject = currentLineRenderer.gameObject;
				for (int i = pens.Count - 1; i >= 0; i--)
				{
					if (currentPenObject == pens[i])
					{
						GameObject penObject = pens[i];
						pens.Remove(penObject);
						Destroy(penObject);
					}
				}

				currentLineRenderer = null;
			}
		}

		/// <summary>
		/// Creates a new pen to draw with, erases all other pens if persistent is false.
		/// </summary>
		protected void CreateNewPen()
		{
			// Erase all pens if the drawing is not persistent.
			if (!persistent)
			{
				ClearPens();
			}

			currentLineRenderer = GetLineRenderer();
			pens.Add(currentLineRenderer.gameObject);

			drawableCollider = gameObject.GetComponent<Collider>();

			screenDepth = MainCamera.WorldToScreenPoint(transform.position).z;

			drawPositions.Clear();
		}

		/// <summary>
		/// Gets a new pen to draw with.
		/// </summary>
		/// <returns>A new pen to draw with.</returns>
		protected LineRenderer GetLineRenderer()
		{
			LineRenderer newRenderer;

			if (penMaterial == null && defaultPenMaterial == null)
			{
				// Get the diffuse shader we know will be included in the build, and use it to generate a default material so we don't get a black pen.
				Shader shader = Shader.Find(defaultPenShader);
				if (shader != null)
				{
					defaultPenMaterial = new Material(shader);
				}
				else
				{
					Debug.LogError(String.Format("Unable to find shader \"{0}\" for the Drawable component to draw with.", defaultPenShader));
				}
			}

			if (defaultPenMaterial != null)
			{
				defaultPenMaterial.SetColor("_Color", penColor);
			}

			if (persistent || pens.Count == 0)
			{
				GameObject lineRendererObject = new GameObject { transform = { parent = transform } };
				lineRendererObject.name = "Pen";
				newRenderer = lineRendererObject.AddComponent<LineRenderer>();

				if (penMaterial != null)
				{
					newRenderer.sharedMaterial = penMaterial;
				}
				else if (defaultPenMaterial != null)
				{
					newRenderer.sharedMaterial = defaultPenMaterial;
				}

				newRenderer.positionCount = 0;
			}
			else
			{
				newRenderer = pens[pens.Count - 1].GetComponent<LineRenderer>();
			}

			newRenderer.widthMultiplier = penWidth;

			// Set the sorting order for the pen to be increasing. This makes empty line renderers increment the order by one, but if we need access to a pen, this is the easiest way to give it proper sorting order.
			newRenderer.sortingOrder = sortingOrder + pens.Count;
			newRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			newRenderer.receiveShadows = false;
			newRenderer.numCapVertices = 10;
			newRenderer.useWorldSpace = false;
			newRenderer.alignment = lineRendererAlignment;
			return newRenderer;
		}

		protected override void Reset()
		{
			base.Reset();
			ValidatePhysicsRaycaster();
		}

		protected override void Start()
		{
			base.Start();
			PointerId = -1;
		}

		private void OnDestroy()
		{
			if (defaultPenMaterial != null)
			{
				Destroy(defaultPenMaterial);
			}
		}

		/// <summary>
		/// Adds a position to the line renderer, making the line draw to the position of the mouse or touch.
		/// </summary>
		/// <param name="position">The position in world space to add.</param>
		private void AddPositionToLine(Vector3 position)
		{
			if (drawPositions.Count > 1)
			{
				// Skip drawing if the last position equals this one.
				Vector3 lastPosition = drawPositions[drawPositions.Count - 1];
				if (Mathf.Approximately(lastPosition.x, position.x) && Mathf.Approximately(lastPosition.y, position.y) && 
					Mathf.Approximately(lastPosition.z, position.z))
				{
					return;
				}
			}

			drawPositions.Add(position);
			currentLineRenderer.positionCount = drawPositions.Count;
			currentLineRenderer.SetPositions(drawPositions.ToArray());
		}
	}
}
