/*
 * Drives one card in an introduction stage using Unity Animation clips. Initialized resets the
 * card and plays an idle clip. A touch while the stage manager is at step 1 fades the front,
 * advances the step to 2 and removes the front's button. CardRotation turns the back and swaps the
 * front sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Introduce
{
    public class IntroduceCard : MonoBehaviour 
    {
        [SerializeField]
        GameObject cardBack;
        [SerializeField]
        GameObject cardFront;
        [SerializeField]
        Sprite RotationCardSprite;
        [SerializeField]
        IntroduceStage stageManager;

        /// <summary>
        /// Rewinds the front animation and resets both faces' local position and scale, so a reused
        /// card starts from the same state.
        /// </summary>
        public void Initialized()
        { 
            cardFront.GetComponent<Animation>().Rewind();
            cardBack.transform.localPosition = Vector3.zero;
            cardFront.transform.localPosition = Vector3.zero;
            cardBack.transform.localScale = Vector3.one;
            cardFront.transform.localScale = Vector3.one;

            cardBack.transform.Rotate(Vector3.zero);
            cardFront.transform.Rotate(Vector3.zero);

            this.GetComponent<Animation>().Play("CardIdle");
        }

        public void CardAlphaAnimation()
        {
            if(cardFront == null) return;
            // Idle is stopped first, so the card holds still while the front fades.
            this.GetComponent<Animation>().Stop("CardIdle");
            this.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
            cardFront.GetComponent<Animation>().Play("CardAlpha0");
        } 

        public void CardTouch()
        {
            if(stageManager.Step == 1)
            {
                CardAlphaAnimation();
                stageManager.Step = 2;
                // DestroyImmediate removes the button at once rather than at the end of the frame.
                DestroyImmediate(cardFront.GetComponent<Button>());
            }
        }

        public void CardClear()
        {
            this.GetComponent<Animation>().Play("CardClear");
        }

        public void CardRotation()
        {
            if(RotationCardSprite == null) return;

            // The back turns a quarter turn about z while its first child is reset to no world
            // rotation, so the child stays upright.
            cardBack.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            cardBack.transform.GetChild(0).transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            cardFront.GetComponent<Image>().sprite = RotationCardSprite;
        }
    }
}
