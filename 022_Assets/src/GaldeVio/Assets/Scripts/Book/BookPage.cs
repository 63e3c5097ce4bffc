using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Acronym
{
	[RequireComponent (typeof(RawImage))]
	[ExecuteInEditMode]
	public class BookPage : MonoBehaviour
	{
		public bool tutorialPage = false;
		public ResourceReference bytesAsset;

		public List<BookText> texts = new List<BookText>();

        public List<UIDynamicImage> images = new List<UIDynamicImage>();

		//Put this variable in the script for the corresponding book pages where images and text are too large for the small width of books added in Update 6.1.0
		public bool WideScreenZoom = false;

		private BookText activeText;

		private List<Texture2D> loadedTextures;
		private RawImage image;

		private RectTransform rectTransform;
		public RectTransform RectTransform
		{
			get
			{
				if(rectTransform == null)
				{
					rectTransform = GetComponent<RectTransform>();
				}

				return rectTransform;
			}
		}

		private RawImage Image
		{
			get
			{
				if(image == null)
				{
					image = GetComponent<RawImage>();
				}

				return image;
			}
		}

		public void SetActiveText(BookText bookText)
		{
			if(texts.Contains(bookText))
			{
				foreach(BookText text in texts)
				{
					if(text != null && text != bookText)
					{
						text.ClearHighlights();
					}
				}

				activeText = bookText;
			}
		}

		public void ClearHighlights()
		{

			// Set the Widget back to the starting widget.
			// It will update to the currently highlighted widget
			// as soon as the page starts reading.
			if(texts.Count > 0)
			{
				activeText = texts[0];
			}

			foreach(BookText text in texts)
			{
				if(text != null)
				{
					text.ClearHighlights();
				}
			}
		}

		public void StartReading()
		{
			if(texts.Count > 0 && texts[0] != null)
			{
				activeText = texts[0];
				activeText.StartReading(OnTextFinishedReading);
            
				Book.UI.ReadBookPanel.ReadingStarted();
			}
		}

		public void StopReading(float fadeDuration, bool forcePageEnd)
		{
			// If we are using tween's to animate widgets and text concurrently,
			// we want to avoid cooling the coroutine.
			if(fadeDuration <= 0.0f)
			{
				Book.Audio.StopSentence();
			}
			else
			{
				Book.Audio.FadeOutSentence(fadeDuration);
			}
            
			Book.Audio.StopWord();

			foreach(BookText text in texts)
			{
				if(text != null)
				{
					text.StopReading();
				}
			}

			if(forcePageEnd)
			{
				OnPageFinished();
			}
		}

		/// <summary>
		/// Asset reloading after momentum
		/// </summary>
		public void Restart()
		{
			Book.Audio.StopSentence();//This stops the residual sound from a bookpage to fade out and not interfere in the next button click from the carousel cover.
			Book.Audio.StopWord();
			Book.Audio.StopEffects();//This stops the residual sound from a tagalong button  to fade out and not interfere in the next button click from the carousel cover.

			foreach(BookText text in texts)
			{
				if(text != null)
				{
					text.ClearHighlights();
				}
			}
			
			UIDraggable[] draggables = GetComponentsInChildren<UIDraggable>();
			foreach(UIDraggable draggable in draggables)
			{
				draggable.ResetPosition();
			}
			
			UIPlayTween[] playTweens = GetComponentsInChildren<UIPlayTween>();
			foreach(UIPlayTween playTween in playTweens)
			{
				playTween.Stop();
			}

			UIRandomSparkle[] randomSparkles = GetComponentsInChildren<UIRandomSparkle>();
			foreach(UIRandomSparkle randomSparkle in randomSparkles)
			{
				if(randomSparkle.enabled == true)
				{
					randomSparkle.enabled = false;
					randomSparkle.enabled = true;
				}
			}

			if(Book.Mode != BookMode.AUDIO_MOMENTUM)
			{
				foreach(BookText text in texts)
				{
					if(text != null)
					{
						text.StopReading();
					}
				}

				if(texts.Count > 0)
				{
					activeText = texts[0];					
				}

				if(activeText != null)
				{
					activeText.StartReading(OnTextFinishedReading);
				}
			}
		}

		public void Unload()
		{
			if(loadedTextures != null)
			{
				foreach(Texture2D texture2D in loadedTextures)
				{
					Destroy(texture2D);
				}

				loadedTextures.Clear();
			}
		}

		public IEnumerator LoadAndInitialize(int layer, bool useResourcesInsteadOfAssetbundles)
		{
			///Option to zoom further out for larger images or text
			if(WideScreenZoom == true)
			{
				BookCameraZoomer cameraZoomer =this.gameObject.transform.parent.parent.gameObject.GetComponentInChildren<BookCameraZoomer>();
				cameraZoomer.CameraZoomWide();

			}
			else
			{
				BookCameraZoomer cameraZoomer =this.gameObject.transform.parent.parent.gameObject.GetComponentInChildren<BookCameraZoomer>();
				cameraZoomer.CameraZoomNarrow();

			}

			TextAsset textAsset;
			// Allows asset loading from the editor resources folder
			if (useResourcesInsteadOfAssetbundles)
			{
				ResourceRequest request = bytesAsset.LoadAsync();
				while (!request.isDone)
					yield return null;
				textAsset = (TextAsset)request.asset;
			}
			else
			{
				var request = bytesAsset.LoadAsync_AB("bookResources",
                                                   "bytes");
				while (!request.isDone)
					yield return null;
				textAsset = (TextAsset)request.asset;
			}

			if(textAsset != null)
			{
				Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);

				if(texture.LoadImage(textAsset.bytes))
				{
					Image.texture = texture;

					AddLoadedTexture(texture);
				}
				else
				{
					Debug.LogWarning("Unable to load texture!");

					Destroy(texture);
				}
			}

			foreach(UIDynamicImage image in images)
			{
				if(image != null) 
				{
					yield return StartCoroutine(image.LoadImage(useResourcesInsteadOfAssetbundles));

					if(image.LoadedTexture != null)
					{
						AddLoadedTexture(image.LoadedTexture);
					}
				}
			}

			foreach(BookText text in texts)
			{
				if(text != null)
				{
					text.Initialize(this);
				}
			}
			
			RectTransform.SetLayerRecursively(layer);

			yield return null;
		}

		public int GetParagraphIndex(BookText text)
		{
			if(texts.Contains(text))
			{
				return texts.IndexOf(text);
			}

			return -1;
		}

		private void AddLoadedTexture(Texture2D texture)
		{
			if(loadedTextures == null)
			{
				loadedTextures = new List<Texture2D>();
			}

			loadedTextures.Add(texture);
		}

		private void OnTextFinishedReading()
		{
			int index = texts.IndexOf(activeText);

			if(index+1 < texts.Count)
			{
				activeText = texts[index+1];

				if(activeText != null)
				{
					activeText.StartReading(OnTextFinishedReading);
				}
				else
				{
					Debug.LogWarning("Found a null BookText asset at index ["+(index+1).ToString()+"] on page "+gameObject.name+". Please remove the null reference from the\"Texts\" field of this page.");
				}
			}
			else
			{
				OnPageFinished();
			}
		}

		public void ClickedCloseBook()
		{
			LibraryContent.ContentApplication.ReportFinished();
		}

		private void OnPageFinished()
		{
			Book.UI.ReadBookPanel.ReadingDone();
			Book.UI.ReadBookPanel.HighlightNextButton();
		
			// Invokes the NextPage function which will flash up the indicator for the number of pages we have completed
			TurnOffForVideoCapture.NextPage();
		}
	}
}
