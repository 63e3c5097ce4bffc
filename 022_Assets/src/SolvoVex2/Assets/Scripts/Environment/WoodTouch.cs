/*
 * Shows a snow pile on a touchable wood object in snowy weather and lets the player knock it off
 * by touching. Blizzard and Snowflake fade in the big pile; the first touch swaps it for the small
 * pile, and a fourth touch fades that pile out too. More than four seconds after a release, the
 * big pile returns. isSnowPileSwitching blocks touches until a SpriteFader fade runs its callback,
 * and other weathers fade both piles out.
 */
using UnityEngine;
using System;

namespace CurlysWeather
{
    public class WoodTouch : MonoBehaviour
    {
        // Attribute
        [SerializeField][Tooltip("Alpha control speed value")] float adjustSpeed;
        SpriteRenderer snowPileBig;
        SpriteRenderer snowPileSmall;
        bool isSnowyDay = false;
        bool isSnowPileSwitching = false;

        bool isTimerStart = false;
        float resetTimer;
        int touchCount;

        // Initialization
        void Awake()
        {
            // This replaces any Inspector value, so fades always start from speed 2.
            adjustSpeed = 2f;
            // The first child must hold the big pile sprite and the second the small one; both
            // start transparent.
            snowPileBig = transform.GetChild(0).GetComponent<SpriteRenderer>();
            snowPileSmall = transform.GetChild(1).GetComponent<SpriteRenderer>();
            SpriteFader.SetAlphaToPropertyBlock(snowPileBig, 0f);
            SpriteFader.SetAlphaToPropertyBlock(snowPileSmall, 0f);
            WeatherCenter.OnWeatherChanged += OnWeatherChange; 
        }

        void OnDestroy()
        {
            WeatherCenter.OnWeatherChanged -= OnWeatherChange;
        }

        void Update()
        {
            if (InputManager.IsTouchUp())
            {
                if (!InputManager.IsTouchedThisObject(this.gameObject)) return;

                if (isSnowyDay)
                {
					isTimerStart = true;
				}
            }

            // The timer runs only after a release on this object in snow, and once it passes 4
            // seconds state 0 restores the big pile and resets touchCount.
            if (isTimerStart)
            {
                resetTimer += Time.deltaTime;
            }
            if (resetTimer > 4f)
            {
                resetTimer = 0;
                isTimerStart = false;
                SwitchSnowPile(0);
            }


            if (InputManager.IsTouchDown())
            {
                if (!InputManager.IsTouchedThisObject(this.gameObject)) return;

                // A new touch cancels a pending restore, even when no snow is shown.
                resetTimer = 0;
                isTimerStart = false;
				if (!isSnowyDay) return;

                if (isSnowPileSwitching) return;

                touchCount++;
                // Touch 1 shows the small pile, touches 2 and 3 change nothing, and touch 4 and
                // later fade the small pile out.
                if (touchCount > 0 && touchCount < 2)
                {
                    SwitchSnowPile(1);
                }
                else if (touchCount > 3)
                {
                    SwitchSnowPile(2);
                }
            }
        }

        void OnWeatherChange(int preW, int weather)
        {
            if (weather == Element.Weather.Blizzard.Value || weather == Element.Weather.Snowflake.Value)
            {
                SwitchSnowPile(0);
                touchCount = 0;
                isSnowyDay = true;
                return;
            }

            // Clearing the timer keeps a pending restore from bringing the pile back after the
            // snow ends.
            StopAllCoroutines();
            isSnowyDay = false;
            isTimerStart = false;
            resetTimer = 0;
            SwitchSnowPile(4);
        }

        void SwitchSnowPile(int state)
        {
            isSnowPileSwitching = true;
            // Each fade gets the same callback, and that callback is what clears the flag and
            // re-enables touches.
            Action endTask = () => { isSnowPileSwitching = false; };

            // The big pile fades in at 0.7 of the base speed, which is 1.4 with the speed of 2 set
            // in Awake.
            float adjust = adjustSpeed * 0.7f;
			switch (state)
            {
                case 0:
                    touchCount = 0;
					SpriteFader.FadeIn(snowPileBig, adjust, 1f, 0f, endTask);
					SpriteFader.FadeOut(snowPileSmall, adjustSpeed, 0f, 0.2f, endTask);
					break;
                case 1:
					SpriteFader.FadeIn(snowPileSmall, adjustSpeed, 1f, 0f, endTask);
					SpriteFader.FadeOut(snowPileBig, adjustSpeed, 0f, 0.2f, endTask);
					break;
                case 2:
					// State 2 hides only the small pile and leaves the big one as it is; state 4
					// hides both.
					SpriteFader.FadeOut(snowPileSmall, adjustSpeed, 0f, 0.2f, endTask);
                    break;
                case 4:
                    touchCount = 0;
					SpriteFader.FadeOut(snowPileBig, adjustSpeed, 0f, 0.2f, endTask);
					SpriteFader.FadeOut(snowPileSmall, adjustSpeed, 0f, 0.2f, endTask);
					break;
                default:
                    break;
            }
        }
    }
}
