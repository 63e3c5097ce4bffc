/*
 * Resizes a set of toggle objects so that one is wide and the rest are narrow, and exposes the
 * first instance to start through the static Instance. A coroutine also lays out the toggles. It
 * reparents them between a temporary and a real container and lets a horizontal layout group place
 * them. It then records those positions and puts the toggles back by hand with the layout
 * disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ApplicationUI
{
    public class TogglePosChange : MonoBehaviour
    {
        [SerializeField][Tooltip("")]
        private GameObject[] toggleObjects;
        [SerializeField][Tooltip("")]
        private GameObject toggleRealTransform;
        [SerializeField][Tooltip("")]
        private GameObject toggleTempTransform;
        [SerializeField][Tooltip("")]
        private HorizontalLayoutGroup toggleHorizontal;

        public static TogglePosChange   Instance = null;

        private void Start()
        {
            // Only the first instance to start is kept; later ones leave Instance unchanged.
            if(Instance == null)
            {
                Instance = this;
            }
        }

        private void Update()
        {
            
        }

        public void RePosition()
        {
        }

        public void ReScale(GameObject obj)
        {
            // The entry matching obj gets a 313 by 55 size delta and every other entry 175 by 55.
            // If obj is not in the array, every entry becomes 175 wide. Each entry needs a
            // RectTransform.
            int count = toggleObjects.Length;
            for(int i = 0 ; i < count ; i++)
            {
                if(obj == toggleObjects[i])
                {
                    toggleObjects[i].GetComponent<RectTransform>().sizeDelta = new Vector2(313, 55);
                }else
                {
                    toggleObjects[i].GetComponent<RectTransform>().sizeDelta = new Vector2(175, 55);
                }                
            }
        }

        IEnumerator rePos()
        {
            toggleHorizontal.enabled = true;
            int count = toggleObjects.Length;

            for(int i = 0 ; i < count ; i++)
            {
                toggleObjects[i].transform.SetParent(toggleTempTransform.transform);
            }

            // Each short wait gives the layout group a frame to rebuild before the next step reads
            // or moves the children.
            yield return new WaitForSeconds(0.01f);

            for(int i = 0 ; i < count ; i++)
            {
                toggleObjects[i].transform.SetParent(toggleRealTransform.transform);
            }
            yield return new WaitForSeconds(0.01f);

            // Positions come from the layout pass that ran during the previous wait. They are
            // reapplied by hand after the layout group is disabled, so they survive the final
            // reparenting.
            List<Vector3> pos = new List<Vector3>();

            toggleHorizontal.enabled = false;
            for(int i = 0 ; i < count ; i++)
            {    
                pos.Add(toggleObjects[i].transform.localPosition);
                toggleObjects[i].transform.SetParent(toggleTempTransform.transform);
            }

            yield return new WaitForSeconds(0.01f);

            // SetParent appends each child as the last sibling, so going backwards reverses the
            // sibling order relative to the array. Each child still gets its own recorded local
            // position back.
            for(int i = count-1 ; i >= 0 ; i--)
            {
                toggleObjects[i].transform.SetParent(toggleRealTransform.transform);                
                toggleObjects[i].transform.localPosition = pos[i];
            }
        }
    }
}
