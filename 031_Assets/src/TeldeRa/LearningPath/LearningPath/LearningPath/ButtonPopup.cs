/*
 * Shows a pointer popup over a learning path button. ShowPopup places the popup above the button,
 * fills keyword text meshes and triggers the show animation on either the upper or lower pointer.
 * It relies on Start having resolved both pointers, their Animators and the parent's
 * LearningPathHelper. The side is chosen from the button's z, and the pointer tip's x is pulled
 * halfway toward the camera, then clamped. After text is set, Update shrinks the first text mesh's
 * font while it is too wide, for about three seconds.
 */
using UnityEngine;

namespace LearningPath
{
    /// <summary>
    /// Represents a popup for the button.
    /// Have upturn popup and downturn popup.
    /// isUp on true will show upturn popup only.
    /// </summary>
    public class ButtonPopup : MonoBehaviour
    {
        /// <summary>
        /// Holds up to three keyword strings copied by index from the comments passed to ShowPopup;
        /// slots not overwritten keep their earlier values.
        /// </summary>
        private string[] keywords = new string[3];
        private TextMesh currentText;
        private Animator animUp;
        private Animator animDown;
        private LearningPathHelper helper;
        private bool isUp;
        /// <summary>
        /// isRunning and fTime bound the window during which Update may shrink currentText.
        /// </summary>
        private bool isRunning = false;
        private float fTime = 0;
        private const float frontPositionOnWorld = 3f;
        private const float textMaxBoundSize = 10f;
        private const float pointMaxPosition = 5f;
        private const float timeToCheckTextSize = 3f; //time to check text size for resize.
        [SerializeField]
        [Tooltip("This popup has upside pointer")]
        private GameObject pointerUp;
        [SerializeField]
        [Tooltip("This popup has upside pointer")]
        private GameObject pointerDown;
        private void Start()
        {
            // Falls back to child objects found by name when the fields were not assigned in the
            // inspector.
            if (pointerUp == null) pointerUp = transform.Find("Pointer_up").gameObject;
            if (pointerDown == null) pointerDown = transform.Find("Pointer_down").gameObject;
            if (pointerUp != null ) {
                pointerUp.SetActive(true);
                animUp = pointerUp.GetComponent<Animator>();
            }
            if (pointerDown != null) { 
                pointerDown.SetActive(true);
                animDown = pointerDown.GetComponent<Animator>();
            }

            if (pointerUp == null || pointerDown == null)
            {
                Debug.LogWarning("No prefab of textbox on learningPath button");
                return;
            }
            // helper supplies the camera position used by SetPopupPosition; it is left unset when
            // either pointer is missing.
            helper = transform.parent.GetComponent<LearningPathHelper>();
        }
        
        private void Update()
        {
            if (isRunning) {
                fTime += Time.deltaTime;
                // Once more than three seconds have accumulated, currentText is cleared, so no
                // further shrinking happens until SetKeywordTexts sets it again.
                if (fTime > timeToCheckTextSize) {
                    fTime = 0;
                    currentText = null;
                    isRunning = false;
                }
            }
            // Shrinks by one font step per frame while the rendered width exceeds 10 units; for
            // example, text at size 60 that is 12 units wide becomes size 59 on the next frame,
            // and this repeats until it fits or the window ends.
            if(currentText != null) if (currentText.GetComponent<MeshRenderer>().bounds.size.x > textMaxBoundSize) currentText.fontSize -= 1;
        }

        /// <summary>
        /// This method Show Popup.
        /// </summary>
        public void ShowPopup(Vector3 buttonPosition, string[] comments)
        {
            SetPopupPosition(buttonPosition);
            SetKeywordTexts(comments);
            ShowPopupUptoPosition(buttonPosition);
        }

        /// <summary>
        /// This method Hide Popup.
        /// </summary>
        public void HidePopup() { 
            // Both pointers receive the trigger, whichever one is currently shown.
            animUp.SetTrigger("hidden");
            animDown.SetTrigger("hidden");
        }

        /// <summary>
        /// This method Set pointer position follow button.
        /// </summary>
        private void SetPopupPosition(Vector3 buttonPosition) {
            // The height is fixed at y = 3, while x and z follow the button.
            transform.position = new Vector3(buttonPosition.x, 3, buttonPosition.z); 
            
            Transform pointPosition = null;
            float calculatedPositionX = 0;
            // Buttons with z above 0.1 use the upper pointer; all others, including z of exactly
            // 0.1, use the lower one.
            if (buttonPosition.z > 0.1) {
                isUp = true;
                pointPosition = pointerUp.transform.Find("Position");
            } else {
                isUp = false;
                pointPosition = pointerDown.transform.Find("Position");
            }
            
            // Takes the x midpoint between button and camera; for example, a button at x = 4 with
            // the camera at x = 0 puts the tip at world x = 2, before the local ±5 clamp below.
            calculatedPositionX = Vector3.Lerp(buttonPosition, helper.CameraController.LearningPathCamera.Position, 0.5f).x;
            pointPosition.position = new Vector3(calculatedPositionX, pointPosition.position.y, pointPosition.position.z);
            if (pointPosition.localPosition.x > pointMaxPosition)
            {
                pointPosition.localPosition = new Vector3(pointMaxPosition, pointPosition.localPosition.y, pointPosition.localPosition.z);
            }else if(pointPosition.localPosition.x < -pointMaxPosition) {
                pointPosition.localPosition = new Vector3(-pointMaxPosition, pointPosition.localPosition.y, pointPosition.localPosition.z);
            }
        }
        
        /// <summary>
        /// This method Shows popup on button upto their position.
        /// </summary>
        private void ShowPopupUptoPosition(Vector3 buttonPosition) {
            // isUp is set by SetPopupPosition, so ShowPopup calls that first; this step only
            // switches the matching pointer on and animates it.
            if (isUp)
            {
                pointerDown.SetActive(false);
                pointerUp.SetActive(true);
                animUp.SetTrigger("show");
            }else
            {
                pointerUp.SetActive(false);
                pointerDown.SetActive(true);
                animDown.SetTrigger("show");
            }
        }

        /// <summary>
        /// This method Set the keywords to the text meshes.
        /// Find all TextMesh inside the children objects.
        /// </summary>
        private void SetKeywordTexts(string[] comments)
        {
            if (comments == null)
            {
                Debug.Log("No comments");
            }
            else
            {
                for (int i = 0; i < comments.Length; i++)
                {
                    keywords[i] = comments[i];
                }
            }

            TextMesh[] textMeshforChildren = new TextMesh[comments == null ? 0 : comments.Length];
            // Text meshes are collected only from the pointer that isUp selected.
            if (isUp) {
                textMeshforChildren = pointerUp.GetComponentsInChildren<TextMesh>();
            }else{
                textMeshforChildren = pointerDown.GetComponentsInChildren<TextMesh>();
            }
            
            if(textMeshforChildren == null){
                Debug.Log("No Textmesh components in children objects");
            }
            else{
                int currentPos = 0;
                for (int i = 0; i < textMeshforChildren.Length ; i++)
                {
                    string objectName = textMeshforChildren[i].gameObject.name.ToString();
                    int count = objectName.Length;
                    // The last character of each text mesh's object name chooses the target slot,
                    // e.g. "Keyword2" gives 2, while the keyword comes from iteration index i; the
                    // font is reset to 60 before any shrinking.
                    if (int.TryParse(objectName.Substring(count-1,1), out currentPos))
                    {
                        if(keywords.Length > i)
                        {
                            textMeshforChildren[currentPos].text = keywords[i];
                            textMeshforChildren[currentPos].fontSize = 60;
                            // Only the text mesh in slot 0 is tracked by Update for shrinking.
                            if(currentPos == 0) { 
                                currentText = textMeshforChildren[currentPos];
                                isRunning = true;
                            }
                        }
                    }
                }
            }
        }
    }
}
