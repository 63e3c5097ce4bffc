/*
 * Waves a set of UI buttons in turn on a repeating loop, and waves a single button when it is
 * clicked. Start pairs each button with its Animator and starts the loop. The loop triggers "Wave"
 * on each animator one second apart, waits a random 5–20 seconds, and starts itself again. A click
 * stops every coroutine, waves that button, and resumes the loop three seconds later, so repeated
 * clicks keep pushing the restart back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace CurlysWeather {
    public class ButtonAnimation : MonoBehaviour {
        [SerializeField] RectTransform[]            uiButtons;
        List<Animator>                              animList;
        List<Button>                                buttonList;
        void Awake () {
            animList = new List<Animator>();
            buttonList = new List<Button>();
        }

        void Start () {
            for(int i = 0; i < uiButtons.Length; i++) {
                var animator = uiButtons[i].GetComponent<Animator>();
                // Animator and Button are checked separately, so an element can be in one list and
                // not the other.
                if (animator)
                    animList.Add(animator);

                var button = uiButtons[i].GetComponent<Button>();
                if (button) {
                    buttonList.Add(button);
                    button.onClick.AddListener(() => TouchedAnimation(animator));
                }
            }
            StartCoroutine(AnimateListRecursive());
        }

        IEnumerator AnimateListRecursive(){
            foreach(Animator animator in animList){
                animator.SetTrigger("Wave");
                yield return new WaitForSeconds(1.0f);
            }
            var delay = UnityEngine.Random.Range(5.0f, 20.0f);
            yield return new WaitForSeconds(delay);
            StartCoroutine(AnimateListRecursive());
        }

        void TouchedAnimation(Animator animator){
            StopAllCoroutines();
            StartCoroutine(PauseAnimTemporary());
            animator.SetTrigger("Wave");
        }

        IEnumerator PauseAnimTemporary(){
            yield return new WaitForSeconds(3.0f);
            StartCoroutine(AnimateListRecursive());
        }
    }
}
