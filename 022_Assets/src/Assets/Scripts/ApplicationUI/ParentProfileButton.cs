/*
 * Turns a press-and-hold on a profile slot into a switch to delete mode. While the pointer is held
 * and the shared ParentProfileSelect is in None mode, Update adds up hold time and fills a child
 * image from 0 to 1. Once the hold passes selectTime, Update sets ParentProfileSelect to Delete.
 * Releasing early resets and hides the image. Start must find both objects before the pointer
 * handlers or Update use them.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ApplicationUI
{
    public class ParentProfileButton : UnityEngine.MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Hold length in seconds needed to enter delete mode.
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Tooltip("Time to select the profile.")] private float selectTime = 1f;
        /// <summary>
        /// Down state.
        /// </summary>
        private bool isDown;
        public bool IsDown
        {
            get { return isDown; }
        }

        /// <summary>
        /// Down time state variable.
        /// </summary>
        private float downTime;

        private float DownTime
        {
            get { return downTime; }
        }

        /// <summary>
        /// Fill amount image.
        /// </summary>
        private Image fillAmountImage;
        /// <summary>
        /// Profile select.
        /// </summary>
        private ParentProfileSelect parentProfileSelect;
        /// <summary>
        /// Events when the pointer is pressed.
        /// </summary>
        /// <param name="eventData">Pointer event data.</param>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            isDown = true;
            downTime = 0f;
            if (parentProfileSelect.CurrentProfileSelectType == ParentProfileSelect.ProfileSelectType.None)
            {
                fillAmountImage.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Events when releasing a pointer.
        /// </summary>
        /// <param name="eventData">Pointer event data.</param>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            isDown = false;
            // Only an early release undoes the fill. After a completed hold, downTime stays at or
            // past selectTime, so the image stays visible.
            if (downTime < selectTime && parentProfileSelect.CurrentProfileSelectType == ParentProfileSelect.ProfileSelectType.None)
            {
                fillAmountImage.fillAmount = 0f;
                fillAmountImage.gameObject.SetActive(false);
            }
            downTime = 0;
        }
        // Use this for initialization
        private void Start()
        {
            // The selector is found once by the scene object name "ProfileSelect", and the image
            // by a path below this object.
            parentProfileSelect = UnityEngine.GameObject.Find("ProfileSelect").GetComponent<ParentProfileSelect>();
            fillAmountImage = transform.Find("ItemBG/MainIcon/DeleteIcon").GetComponent<Image>();
        }

        private void Update()
        {
            if (IsDown == true && parentProfileSelect.CurrentProfileSelectType == ParentProfileSelect.ProfileSelectType.None)
            {
                downTime += UnityEngine.Time.deltaTime;
                // Example: with selectTime 1, holding for 0.25 s gives a fill of 0.25. A
                // selectTime of 0 or less skips the division and shows a full fill.
                float amount = 1f;
                if (selectTime > 0f)
                {
                    amount = downTime / selectTime;
                    amount = UnityEngine.Mathf.Clamp01(amount);
                }
                fillAmountImage.fillAmount = amount;
            }

            // Clearing isDown makes this fire once per hold. Once the mode is Delete, the block
            // above stops adding time.
            if (isDown == true && downTime > selectTime)
            {
                isDown = false;
                parentProfileSelect.CurrentProfileSelectType = ParentProfileSelect.ProfileSelectType.Delete;
                UnityEngine.Debug.Log("Profile delete mode active");
            }
        }
    }
}
