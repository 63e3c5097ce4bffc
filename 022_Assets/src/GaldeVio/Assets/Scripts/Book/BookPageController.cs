/*
 * Hosts one BookPage at a time under its child canvas and camera, and passes reading, restart and
 * highlight calls on to it. SetActivePage has to run before StartReading, StopReading, Restart,
 * TutorialPage or LoadAndInitialize, because those use activePage without a null check. As an
 * IRenderTextureClient it gives Book.PageTurn its canvas size and camera for the page-turn render
 * texture. Screen-size changes reset the canvas width to keep Book.UI.AspectRatio.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace Acronym
{	
	public class BookPageController : MonoBehaviour, IRenderTextureClient
	{
		public delegate void SetActivePageDelegate(BookPage page);
		public event SetActivePageDelegate OnSetActivePage;

		[SerializeField]
		private Image bgImage;

		private Camera cam;

		private RectTransform rectTransform;
		public RectTransform RectTransform
		{
			get
			{
				// This is the child Canvas's RectTransform, not this object's; pages are parented
				// to it and it is what gets resized.
				if(rectTransform == null)
				{
					rectTransform = Canvas.GetComponent<RectTransform>();
				}

				return rectTransform;
			}
		}

		public Camera Camera
		{
			get
			{
				if(cam == null)
				{
					cam = GetComponentInChildren<Camera>();
				}

				return cam;
			}
		}
        
        private bool available;
        public bool Available
        {
            get
            {
                return available;
            }
            
            set
            {
                available = value;
            }
        }

		private Canvas canvas;
		private BookPage activePage;
		public bool TutorialPage
		{
			get
			{
				return activePage.tutorialPage;
			}
		}
		
		/// <summary>
		/// The float rect size is cut down to an int, so a width of 1023.7 becomes 1023.
		/// </summary>
		int IRenderTextureClient.Width
		{
			get
			{
				return (int)Rect.width;
			}
		}

		int IRenderTextureClient.Height
		{
			get
			{
				return (int)Rect.height;
			}
		}

		Camera IRenderTextureClient.Camera
		{
			get
			{
				return Camera;
			}
		}
		
		private Canvas Canvas
		{
			get
			{
				if(canvas == null)
				{
					canvas = GetComponentInChildren<Canvas>();
				}

				return canvas;
			}
		}

		private const float ActivePageDepth = 3.0f;

		private Rect Rect
		{
			get
			{
				return RectTransform.rect;
			}
		}

		/// <summary>
		/// Reset runs in the editor when the component is added or reset, and it locks the canvas
		/// RectTransform in the Inspector.
		/// </summary>
		private void Reset()
		{
			RectTransform.hideFlags = HideFlags.NotEditable;
		}
		
		private void Awake()
		{
			Book.UI.OnScreenSizeChanged += OnScreenSizeChangedListener;
		}
		
		private void OnDestroy()
		{
			DestroyPage();
		}
		
		/// <summary>
		/// A null page throws here. The page's scale is set to one and its local position to zero,
		/// so any transform it had before has no effect once it sits under the canvas.
		/// </summary>
		public void SetActivePage(BookPage page)
		{
			activePage = page;
			activePage.RectTransform.SetParent(RectTransform);

			// Normalize the transform.
			activePage.RectTransform.localScale = Vector3.one;

			activePage.RectTransform.localPosition = Vector3.zero;

			// Make this book page clickable and set it to the textToSpeechTarget.
			Book.HotSpot(true);
			
			// Notify any listeners.
			if(OnSetActivePage != null) OnSetActivePage(page);
		}

		public void SetBackgroundImage(Sprite sprite)
		{
			bgImage.sprite = sprite;

			bgImage.type = Image.Type.Tiled;
		}
		
		public void SetDepth(float depth)
		{
			Camera.depth = depth;
		}

		/// <summary>
		/// The render texture is created before the turn starts, so PageTurn can read this client's
		/// Width, Height and Camera.
		/// </summary>
		public void TurnForward(float duration)
		{
			Book.PageTurn.CreateRenderTexture(this);
			Book.PageTurn.TurnForward(duration,null);
		}

		public void TurnBackward(float duration)
		{
			TurnBackward(duration, null);
		}

		public void TurnBackward(float duration, UnityAction onFinished)
		{
			Book.PageTurn.CreateRenderTexture(this);
			Book.PageTurn.TurnBackward(duration,onFinished);
		}

		/// <summary>
		/// Unload destroys the page's loaded textures before the page's GameObject is destroyed.
		/// </summary>
		public void DestroyPage()
		{
			if(activePage != null)
			{
				activePage.Unload();
				Destroy(activePage.gameObject);
			}
		}

		public void StartReading()
		{
			activePage.StartReading();
		}
		
		public void StopReading(float fadeDuration)
		{
            activePage.StopReading(fadeDuration, false);
		}

		/// <summary>
		/// Asset reloading after momentum
		/// </summary>
		public void Restart()
		{
			activePage.Restart();
		}
		
		public void RemoveRenderTexture()
		{
			Book.PageTurn.ReleaseRenderTexture(this);
		}
		
		public void ClearHighlights()
		{
			if(activePage != null)
			{
				activePage.ClearHighlights();
			}
		}

		public void SetCameraEnabled(bool state)
		{
			Camera.enabled = state;
		}
		
		public void Render()
		{
			Camera.Render();
		}
		
		/// <summary>
		/// Any leftover page-turn texture is released before loading. The page hierarchy is then
		/// set to this controller's layer.
		/// </summary>
		public IEnumerator LoadAndInitialize(bool useResourcesInsteadOfAssetbundles)
		{
			RemoveRenderTexture();
			
			yield return StartCoroutine(activePage.LoadAndInitialize(gameObject.layer, useResourcesInsteadOfAssetbundles));
		}

		public bool ActivePageEquals(BookPage page)
		{
			return activePage == page;
		}
		
		/// <summary>
		/// The new width is height times the aspect ratio, so a height of 768 at 4:3 gives a width
		/// of 1024.
		/// </summary>
		private void OnScreenSizeChangedListener()
		{
			float newWidth = RectTransform.rect.height * Book.UI.AspectRatio;
			RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
		}
	}
}
