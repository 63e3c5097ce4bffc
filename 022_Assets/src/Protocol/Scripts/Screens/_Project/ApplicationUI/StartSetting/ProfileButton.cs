/*
 * Turns a long press on a profile button into delete mode of the parent ProfileSelect screen.
 * Pressing starts a timer and shows a fill image. Update grows the fill while the screen has no
 * select mode, and after one second switches the screen to Delete. Releasing earlier hides and
 * empties the fill again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ApplicationUI
{
    /// <summary>
    /// Script for a profile button that switches to delete mode on a long press.
    /// </summary>
	public class ProfileButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        // -=-=-=-=-=-=-=-=-=-=-=-= Properties -=-=-=-=-=-=-=-=-=-=-=-=
        public bool IsDown { get { return isDown; } }
        private float DownTime { get { return downTime; } }

        // -=-=-=-=-=-=-=-=-=-=-=-= Fields -=-=-=-=-=-=-=-=-=-=-=-=
		private bool isDown;
		private float downTime;

		private Image fillAmountImage;
		private ProfileSelect parentProfileSelect;

		/// <summary>
		/// Seconds the button must be held to enter delete mode.
		/// </summary>
		private const float SelectTime = 1f;

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			isDown = true;
			downTime = 0f;
			if(parentProfileSelect.CurrentProfileSelectType == ProfileSelect.ProfileSelectType.None)
				fillAmountImage.gameObject.SetActive(true);
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
			isDown = false;
			// An early release resets the fill; held 0.4 seconds, the fill read 0.4 and is then
			// cleared.
			if(downTime < SelectTime && parentProfileSelect.CurrentProfileSelectType == ProfileSelect.ProfileSelectType.None)
			{
				fillAmountImage.fillAmount = 0;
				fillAmountImage.gameObject.SetActive(false);
			}
			downTime = 0f;
        }

		// -=-=-=-=-=-=-=-=-=-=-=-= Unity Mthods -=-=-=-=-=-=-=-=-=-=-=--=

        void Start()
        {
			parentProfileSelect = GameObject.Find("Screen_ProfileSelect").GetComponent<ProfileSelect>();
			fillAmountImage = transform.Find("ItemBG/MainIcon/DeleteIcon").GetComponent<Image>();

        }

        // Update is called once per frame
        void Update()
        {
			if (IsDown && parentProfileSelect.CurrentProfileSelectType == ProfileSelect.ProfileSelectType.None)
			{
				downTime += Time.deltaTime;
				fillAmountImage.fillAmount = Mathf.Clamp01(downTime / SelectTime);
			}

			// Clearing isDown makes the switch happen once per press.
			if (isDown && downTime > SelectTime)
			{
				isDown = false;
				parentProfileSelect.CurrentProfileSelectType = ProfileSelect.ProfileSelectType.Delete;
				Debug.Log( "Delete mode selected.", this.gameObject );
			}
        }
    }
}
