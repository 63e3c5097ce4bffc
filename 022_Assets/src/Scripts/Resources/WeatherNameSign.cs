/*
 * Shows the current weather's name as a sign whenever WeatherCenter reports a weather change.
 * OnWeatherChanged sets the text and its colour, then starts a chain of coroutines: the background
 * fills in, the text slides in while fading in, holds, fades out, and the background empties.
 * Input is blocked through BlockInputPlane from the start of the fill until the background has
 * closed, and IsSigning is true for that same span. Each step starts the next one, so the stages
 * always run in this order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
	// 현재 날씨를 출력해준다.
	public class WeatherNameSign : MonoBehaviour
	{
		private Image				backgroundImage;
		private RectTransform		textPanel;

		private Text				text;
        //날씨 이름

		private Vector3				textBeginPosition;
        //텍스트 초기 위치

        private int					prevWeather;

        private bool isSigning;

		#region Property
		public bool IsSigning
		{
			get { return isSigning; }
			private set
			{
				isSigning = value;
			}
		}
		#endregion 


		private void Awake ()
		{
			backgroundImage		= transform.GetChild (0).GetComponent<Image> ();
			textPanel			= transform.GetChild (1).GetComponent<RectTransform> ();
			text				= textPanel.GetComponent<Text> ();
			// Saved so TextFadeOUT can put the text back here after each showing, and the next
			// slide starts from the same place.
			textBeginPosition	= textPanel.transform.localPosition;

			WeatherCenter.OnWeatherChanged		+= this.OnWeatherChanged;		// 날씨가 바뀔때 간판 갱신.
		}

		private void OnDestroy ()
		{
			WeatherCenter.OnWeatherChanged		-= this.OnWeatherChanged;
		}

		private void OnWeatherChanged (int prev, int weather)
		{
			// prevWeather starts at 0, so a repeated value, including a first value of 0, starts
			// no animation; a value matching none of the branches below keeps the old text but
			// still runs the animation.
			if (prevWeather == weather)						return;

            prevWeather = weather;

            //날씨 이름 설정
            if (weather == Element.Weather.Sun.Value)
			{
				text.text		= "Sunny";
				// Alpha is 0 so TextFadeIN starts from invisible text.
				text.color		= new Color32(255, 255, 170, 0);
			}
			else if (weather == Element.Weather.Cloud1.Value)
			{
				text.text		= "Partly Cloudy";
				text.color		= new Color32(255, 255, 255, 0);
			}
            else if (weather == Element.Weather.Cloud2.Value)
            {
                text.text = "Cloudy";
                text.color = new Color32(255, 255, 255, 0);
            }
            else if (weather == Element.Weather.Raindrop.Value)
			{
				text.text		= "Rainy";
				text.color		= new Color32(130, 200, 255, 0);
			}
			else if (weather == Element.Weather.Snowflake.Value)
			{
				text.text		= "Snowy";
				text.color		= new Color32(200, 226, 255, 0);
			}
			else if (weather == Element.Weather.Blizzard.Value)
			{
				text.text		= "Blizzard";
				text.color		= new Color32(255, 255, 255, 0);
			}
			else if (weather == Element.Weather.Lightning.Value)
			{
				text.text		= "Thunderstorm";
				text.color		= new Color32(255, 255, 0, 0);
			}
			else if (weather == Element.Weather.Tornado.Value)
			{
				text.text		= "Tornado";
				text.color		= new Color32(0, 130, 120, 0);
			}
			else if (weather == Element.Weather.Typhoon.Value)
			{
				text.text		= "Hurricane";
				text.color		= new Color32(200, 70, 255, 0);
			}


			// 날씨 이름이 슬고 나오는 코루틴을 시행.
			StartCoroutine (BackPanelOpen ());

		}

		// 백패널(배경) 그림 오픈 코루틴
		private IEnumerator BackPanelOpen ()
		{
			IsSigning = true;
            BlockInputPlane.Instance.PreventInput();

            float fill		= backgroundImage.fillAmount;
			while(fill < 1f)
			{
				// At 3 per second, an empty background fills in about 0.33 seconds.
				fill	+= 3f * Time.deltaTime;
				backgroundImage.fillAmount = fill;
				yield return null;
			}

			StartCoroutine (TextAppearance ());
			StartCoroutine (TextFadeIN ());
		}

		// 백패널(배경) 그림 클로즈 코루틴
		private IEnumerator BackPanelClose ()
		{
			float fill		= backgroundImage.fillAmount;
            // Origin 1 makes the fill shrink from the other end. It is set back to 0 before input
            // is allowed again, so the next open grows from the first end.
            backgroundImage.fillOrigin = 1;
            while (fill > 0f)
			{
				fill	-= 5f * Time.deltaTime;
				backgroundImage.fillAmount = fill;
				yield return null;
			}
			IsSigning = false;

            backgroundImage.fillOrigin = 0;
            BlockInputPlane.Instance.AllowInput();
        }

		// 텍스트가 우측에서 좌측으로 등장함
		private IEnumerator TextAppearance()
		{
			float	xPos		= textPanel.localPosition.x;

			while(xPos < 0f)
			{
				// The target 5 lies past 0, so x crosses 0 and the loop ends; lerping toward 0
				// itself would only keep approaching it. If the text already starts at x 0 or
				// more, the slide is skipped.
				xPos		= Mathf.Lerp(xPos, 5f, 5 * Time.deltaTime);

				textPanel.localPosition = new Vector3(xPos, textPanel.localPosition.y, 0f);
				yield return null;
			}
			// This also stops TextFadeIN, so the fade-out begins from whatever alpha had been
			// reached.
			StopAllCoroutines();
			StartCoroutine (TextFadeOUT ());
		}

		// 텍스트 Fadein
		private IEnumerator TextFadeIN()
		{
			float	alpha		= text.color.a;
			
			while(alpha < 1f)
			{
				alpha		+= 1f * Time.deltaTime;

				text.color = new Color (text.color.r, text.color.g, text.color.b, alpha);
				yield return null;
			}
		}

		// 테스트 Fadeout
		private IEnumerator TextFadeOUT()
		{
			yield return new WaitForSeconds(0.5f);

			float alpha = text.color.a;

			while (alpha > 0f)
			{
				alpha -= 3f * Time.deltaTime;

				text.color = new Color (text.color.r, text.color.g, text.color.b, alpha);
				yield return null;
			}
            // 보였다가 다시 닫히면 원래 위치 스타트
            textPanel.localPosition = textBeginPosition;
            StartCoroutine (BackPanelClose());
        }
    }
}
