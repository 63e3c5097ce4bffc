/*
 * Lets the player click or drag a weather element from the UI onto the scene, capped by a
 * per-element count. Clicks raise DroppedWeatherElement at Vector3.zero. A drag builds a temporary
 * icon under the nearest parent Canvas, moves it with the pointer, and raises
 * DroppedWeatherElement at the release point. The count comes from the global cloud-count event,
 * matched by GameObject name. When the button is non-interactable, a click shows combination text
 * and a drag only plays the sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CurlysWeather
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(ShowCombinationOfSpecialElement))]
    public class DragWeatherElement : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private GameObject draggingIcon;
        private Button button;
        private AudioSource audio;
        private AudioPlayByButtons audioPlayByButtons;
        private ShowCombinationOfSpecialElement showCombinationOfSpecialElement;

        /// <summary>
        /// Mirrors the count last broadcast for this element's name; it is never incremented here.
        /// </summary>
        private int cloudCount = 0;
        /// <summary>
        /// At 9 or more, clicks and drags stop creating elements and a drag attempt only plays the
        /// sound.
        /// </summary>
        private const int maxCloudCount = 9;

        private bool isDragStart;
        public bool IsDragStart { get { return isDragStart; } set { isDragStart = value; } }

        private void Awake()
        {
            button = GetComponent<Button>();
            audio = GetComponent<AudioSource>();
            showCombinationOfSpecialElement = GetComponent<ShowCombinationOfSpecialElement>();

            if (audioPlayByButtons == null)
            {
                audioPlayByButtons = FindObjectOfType<AudioPlayByButtons>();
            }

            // This listener only plays the button sound, and only while under the cap. The element
            // itself is dropped by OnPointerClick.
            button.onClick.AddListener(() =>
            {
                if (cloudCount < maxCloudCount)
                {
                    audioPlayByButtons.OnCloudButtonClicked(name);
                }
            });

            GlobalGameEvents.OnUpdateCloudCount += GlobalGameEvents_OnUpdateCloudCount;
        }

        private void OnDestroy()
        {
            GlobalGameEvents.OnUpdateCloudCount -= GlobalGameEvents_OnUpdateCloudCount;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A non-interactable button shows the combination text instead of dropping anything.
            if (button && button.interactable == false)
            {
                showCombinationOfSpecialElement.ShowCombinationToText();
                return;
            }

            if (cloudCount >= maxCloudCount)
            {
                return;
            }

            GlobalGameEvents.DroppedWeatherElement(gameObject.name, Vector3.zero);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // On tutorial
            if (button && button.interactable == false)
            {
                // The isPlaying check stops repeated drag attempts from restarting the clip.
                if (audio.isPlaying)
                {
                    return;
                }
                
                audio.Play();
                return;
            }
            
            if (cloudCount >= maxCloudCount)
            {
                if (audio.isPlaying)
                {
                    return;
                }
                
                audio.Play();
                return;
            }

            // From here on, the element can be dropped; draggingIcon being non-null is what OnDrag
            // and OnEndDrag test.
            IsDragStart = true;
            
            draggingIcon = new GameObject("Dragging Icon");
            // Parenting to the Canvas, with false so no world position is kept, and moving the
            // icon to last sibling draws it above the other UI.
            draggingIcon.transform.SetParent(FindInParents<Canvas>(gameObject).transform, false);
            draggingIcon.transform.SetAsLastSibling();

            var image = draggingIcon.AddComponent<Image>();
            var canvasGroup = draggingIcon.AddComponent<CanvasGroup>();
            // Without this, the icon under the pointer would intercept raycasts meant for what
            // lies beneath it.
            canvasGroup.blocksRaycasts = false;

            image.sprite = GetComponent<Image>().sprite;
            image.SetNativeSize();

            SetDraggedPosition(draggingIcon, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (draggingIcon != null)
            {
                SetDraggedPosition(draggingIcon, eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (draggingIcon != null)
            {
                // The pointer's screen position is turned into a world point by the main camera
                // before it is broadcast.
                GlobalGameEvents.DroppedWeatherElement(gameObject.name, Camera.main.ScreenToWorldPoint(eventData.position));

                Destroy(draggingIcon);
                draggingIcon = null;
            }

            // This is reset even when no icon was made, for example on a capped or tutorial drag.
            IsDragStart = false;
        }

        private void SetDraggedPosition(GameObject draggingIcon, PointerEventData eventData)
        {
            RectTransform rectTransform = draggingIcon.GetComponent<RectTransform>();
            if (rectTransform)
            {
                // Screen coordinates are assigned directly to the world position of the
                // RectTransform.
                rectTransform.position = eventData.position;
            }
        }

        private T FindInParents<T>(GameObject gameObject) where T : Behaviour
        {
            return gameObject.transform.GetComponentInParent<T>();
        }

        /// <summary>
        /// Only updates the count whose name matches this GameObject's name; the parameter hides
        /// Object.name inside this method.
        /// </summary>
        private void GlobalGameEvents_OnUpdateCloudCount(string name, int count)
        {
            if (gameObject.name != name)
            {
                return;
            }

            cloudCount = count;
        }
    }
}
