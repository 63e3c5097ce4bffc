/*
 * Makes a Button non-interactable after each click for as long as the longest AnimationBase among
 * its persistent onClick targets. The duration is computed once in Start, so targets added later
 * are ignored; ResetButton cancels the wait and re-enables the button immediately.
 */
using System.Collections;
using WelveTro.Animation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelveTro.UI
{
    [RequireComponent(typeof(Button))]
    public class ButtonDisabler : MonoBehaviour
    {
        private Button button;
        private float disableTime;

        private void OnClick()
        {
            button.interactable = false;
            // Started by name so ResetButton can stop it with StopCoroutine using the same name.
            StartCoroutine("ButtonDisable", disableTime);
        }

        public void ResetButton()
        {
            StopCoroutine("ButtonDisable");
            button.interactable = true;
        }

        protected void Start()
        {
            button = GetComponent<Button>();
            disableTime = CalculateDisabledTime();
            button.onClick.AddListener(OnClick);
        }

        private float CalculateDisabledTime()
        {
            // Stays 0 when no persistent target is an AnimationBase.
            float result = 0.0f;
            int count = button.onClick.GetPersistentEventCount();
            for (int i = 0; i < count; i++)
            {
                AnimationBase animation = button.onClick.GetPersistentTarget(i) as AnimationBase;
                if (animation != null)
                    result = Mathf.Max(result, animation.Length);
            }
            return result;
        }

        private IEnumerator ButtonDisable(float time)
        {
            yield return new WaitForSeconds(time);
            button.interactable = true;
        }
    }
}
