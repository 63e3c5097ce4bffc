/*
 * Animates the change between day and night when WeatherCenter.OnDayNightChanged fires. Each
 * change starts coroutines that run side by side. The outgoing sun or moon drifts off and shrinks.
 * The incoming one waits 0.3 seconds, drifts to the sun's starting spot and grows back. A layered
 * fade swaps the sunset and night sprites against the base sky. Awake records each layer's
 * authored alpha as its fade target before Start hides the layers, and the shared count field lets
 * a coroutine wait for a given number of fades to end.
 */
namespace CurlysWeather
{
	using System;
	using System.Collections;
	using UnityEngine;
	
	public class DayNightChangeEffect : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Night Sky Image // Night all screen filter")]
		private SpriteRenderer[] nightSprite;
		[SerializeField]
		[Tooltip("Sunset Sky Image // Sunset all screen filter // sky filter")]
		private SpriteRenderer[] sunsetSprite;
		[SerializeField]
		[Tooltip("Different moon images")]
		private Sprite[] moonImage;
		[SerializeField]
		[Tooltip("Alpha control speed value")]
		private float alphaAdjustSpeed;
		[SerializeField]
		[Tooltip("Sun and Moons scale control speed value")]
		private float scakeAdjustSpeed;

		private Transform sun;
		private Transform moon;
		private Transform HouseLight;
		private Vector3 setDestination = Vector3.zero;
		private Vector3 riseDestination = Vector3.zero;
		private Vector3 defaultPosition = Vector3.zero;

		private float baseAlpha_Night_allFilter;
		private float baseAlpha_Stars;
		private float baseAlpha_Sunset_Background;
		private float baseAlpha_Sunset_skyFilter;
		private float baseAlpha_Sunset_allFilter;

		private SpriteRenderer baseSkySprite;
		private SpriteRenderer moonSprite;

		private MaterialPropertyBlock mpb;

		/// <summary>
		/// Given to every fade as its end action. Each call adds one to count, which Day2Night and
		/// Night2Day poll with WaitUntil.
		/// </summary>
		private Action endActionAfterFade;
		private int count = 0;
		private float preScale;

		private int moonCount = 0;
		private bool isTurn = false;
		private int moonReverse = 0;

		private void Awake()
		{
			mpb = new MaterialPropertyBlock();
			endActionAfterFade = () => 
			{
				count++;
				return;
			};

			// These replace any speeds set in the inspector.
			alphaAdjustSpeed = 1.5f;
			scakeAdjustSpeed = 1.3f;

		// The authored alphas are read here, before Start makes every sunset and night sprite
		// transparent, so they remain as the fade-in targets.
		if(nightSprite != null && nightSprite.Length > 1)
		{
			baseAlpha_Night_allFilter = nightSprite[1].color.a;
		}
		if(nightSprite != null && nightSprite.Length > 2)
		{
			baseAlpha_Stars = nightSprite[2].color.a;
		}
		if(sunsetSprite != null)
		{
			if(sunsetSprite.Length > 0)
			{
				baseAlpha_Sunset_Background = sunsetSprite[0].color.a;
			}
			if(sunsetSprite.Length > 1)
			{
				baseAlpha_Sunset_allFilter = sunsetSprite[1].color.a;
			}
			if(sunsetSprite.Length > 2)
			{
				baseAlpha_Sunset_skyFilter = sunsetSprite[2].color.a;
			}
		}

			sun = this.transform.parent.Find("Sun");
			moon = this.transform.parent.Find("Moon");

			HouseLight = this.transform.parent.Find("Base").Find("House").Find("House_Light");
			HouseLight.gameObject.SetActive(false);

			// Both bodies set toward a point 10 units right of the moon's starting position and
			// rise toward the sun's starting position. Once set, a body is parked back at the
			// moon's starting position.
			setDestination = new Vector3(moon.position.x + 10.0f, moon.position.y, moon.position.z);
			riseDestination = sun.position;
			defaultPosition = moon.position;

			baseSkySprite = GetComponent<SpriteRenderer>();
			moonSprite = moon.GetComponent<SpriteRenderer>();

			WeatherCenter.OnDayNightChanged += OnDayNightChange;
		}

		private void OnDestroy()
		{
			WeatherCenter.OnDayNightChanged -= OnDayNightChange;
		}

		private void Start()
		{
			int loopCountofSunset = sunsetSprite != null ? sunsetSprite.Length : 0;
			for(int loopIndexOfSunset = 0; loopIndexOfSunset < loopCountofSunset; loopIndexOfSunset++)
			{
				SpriteFader.SetAlphaToPropertyBlock(sunsetSprite[loopIndexOfSunset], 0.0f);
			}

				int loopCountOfNight = nightSprite != null ? nightSprite.Length : 0;
				foreach(var s in nightSprite)
				{
					SpriteFader.SetAlphaToPropertyBlock(s, 0.0f);
				}
			}

		private void OnDayNightChange(bool isDay)
	{
		if (isDay)
		{
				StartCoroutine(Setting(moon));
				StartCoroutine(Rising(sun));
				StartCoroutine(SettingScale(moon));
				StartCoroutine(RisingScale(sun));
				StartCoroutine(Night2Day());
				}
		else
		{
				StartCoroutine(Setting(sun));
				StartCoroutine(Rising(moon));
				StartCoroutine(SettingScale(sun));
				// The moon sprite is swapped before RisingScale starts. Any sign flip that
				// MoonRotation puts on the scale is kept, because RisingScale grows in the
				// direction of the current sign.
				MoonRotation();
				StartCoroutine(RisingScale(moon));
				StartCoroutine(Day2Night());
		}
	}

		// ================ Sun & Moon Location Change =============== //

		private IEnumerator Setting(Transform setSunMoon)
		{
			// Each frame covers a fixed share of the remaining distance (2.5×deltaTime on x,
			// 2×deltaTime on y), so the motion slows as it nears. The loop ends within 0.3 units,
			// and the body then jumps to defaultPosition.
			while (Vector2.Distance(setSunMoon.position, setDestination) > 0.3f)
			{
				float desX = Mathf.Lerp(setSunMoon.position.x, setDestination.x, 2.5f * Time.deltaTime);
				float desY = Mathf.Lerp(setSunMoon.position.y, setDestination.y, 2f * Time.deltaTime);

				setSunMoon.position = new Vector3(desX, desY, setSunMoon.position.z);
				yield return null;
			}
			setSunMoon.position = defaultPosition;

			yield break;
		}

		private IEnumerator Rising(Transform riseSunMoon)
		{
			yield return new WaitForSeconds(0.3f);

			while (Vector2.Distance(riseSunMoon.position, riseDestination) > 0.3f)
			{
				float desX = Mathf.Lerp(riseSunMoon.position.x, riseDestination.x, 2f * Time.deltaTime);
				float desY = Mathf.Lerp(riseSunMoon.position.y, riseDestination.y, 2.5f * Time.deltaTime);
				riseSunMoon.position = new Vector3(desX, desY, riseSunMoon.position.z);
				yield return null;
			}

			if(riseSunMoon == moon)
			{
				HouseLight.gameObject.SetActive(true);
			}
			else
			{
				HouseLight.gameObject.SetActive(false);
			}

			yield break;
		}

		private IEnumerator SettingScale(Transform setSunMoon)
		{
			// preScale saves the outgoing body's size for RisingScale. StartCoroutine runs this
			// line at once, while RisingScale reads preScale only after its 0.3 second wait, so
			// the incoming body grows to the size the outgoing one had.
			preScale = Mathf.Abs(setSunMoon.localScale.x);
			float endScale = 0.9f;
			float currentScale = setSunMoon.localScale.x;
			
			while (Mathf.Abs(setSunMoon.localScale.x) > endScale)
			{
				// The sign picks the direction, so a mirrored (negative) scale also shrinks toward
				// 0.9 in size; for example, -1.2 steps up toward -0.9.
				if (currentScale > 0)
				{
					currentScale -= scakeAdjustSpeed * Time.deltaTime;
				}
				else
				{
					currentScale += scakeAdjustSpeed * Time.deltaTime;
				}
				setSunMoon.localScale = new Vector3(currentScale, currentScale, 1.0f);
				yield return null;
			}
			
			yield break;
		}

		private IEnumerator RisingScale(Transform riseSunMoon)
		{
			yield return new WaitForSeconds(0.3f);

			float endScale = preScale;
			float currentScale = riseSunMoon.localScale.x;
			
			while (Mathf.Abs(riseSunMoon.localScale.x) < endScale)
			{
				if (currentScale > 0)
				{
					currentScale += scakeAdjustSpeed * Time.deltaTime;
				}
				else
				{
					currentScale -= scakeAdjustSpeed * Time.deltaTime;
				}
				riseSunMoon.localScale = new Vector3(currentScale, currentScale, 1.0f);
				yield return null;
			}

			yield break;
		}
		
		// ================ Night <==> Day Effect Change =============== //

		private IEnumerator Day2Night()
		{
			count = 0;

			SpriteFader.FadeIn(sunsetSprite[0], alphaAdjustSpeed, baseAlpha_Sunset_Background
				, 0.1f, endActionAfterFade);
			SpriteFader.FadeIn(sunsetSprite[1], alphaAdjustSpeed, baseAlpha_Sunset_allFilter
				, 0.2f, endActionAfterFade);
			SpriteFader.FadeIn(sunsetSprite[2], alphaAdjustSpeed, baseAlpha_Sunset_skyFilter
				, 0.0f, endActionAfterFade);
			
			// Waits until the three sunset fade-ins have reported, then makes the night sky opaque
			// and the base sky transparent.
			yield return new WaitUntil(() => count >= 3);

			SpriteFader.SetAlphaToPropertyBlock(nightSprite[0], 1.0f);
			SpriteFader.SetAlphaToPropertyBlock(baseSkySprite, 0.0f);

			count++;

			int loopCountOfNight = nightSprite != null ? nightSprite.Length : 0;
			foreach(var sprite in nightSprite)
			{
				int nightIndex = Array.IndexOf(nightSprite, sprite);
				// Index 2 fades to the stars' authored alpha and index 1 to the night filter's.
				// Any other index, such as the sky at 0, fades to fully opaque.
				float targetAlpha = nightIndex == 2 ? baseAlpha_Stars : nightIndex == 1 ? baseAlpha_Night_allFilter : 1.0f;
				SpriteFader.FadeIn(sprite, alphaAdjustSpeed, targetAlpha
					, 0.0f, endActionAfterFade);
			}

			yield return null;

			int loopCountOfSunset = sunsetSprite != null ? sunsetSprite.Length : 0;
			foreach(var sprite in sunsetSprite)
			{
				SpriteFader.FadeOut(sprite, alphaAdjustSpeed
					, 0.0f, 0.0f, endActionAfterFade);
				yield return null;
			}
			
			yield break;
		}
		
		private IEnumerator Night2Day()
		{
			count = 0;

			int loopCountOfSunset = sunsetSprite != null ? sunsetSprite.Length : 0;
			foreach(var sprite in sunsetSprite)
			{
				// Every sunset layer fades toward baseAlpha_Sunset_Background, not toward its own
				// recorded alpha.
				SpriteFader.FadeIn(sprite, alphaAdjustSpeed, baseAlpha_Sunset_Background, 0.1f, endActionAfterFade);
			}

			yield return new WaitForSeconds(0.2f);

			SpriteFader.SetAlphaToPropertyBlock(baseSkySprite, 1.0f);

			int loopCountOfNight = nightSprite != null ? nightSprite.Length : 0;
			foreach(var sprite in nightSprite)
			{
				SpriteFader.FadeOut(sprite, alphaAdjustSpeed, 0.0f, 0.0f, endActionAfterFade);
			}

			// count was set to 0 at the start. With three sunset and three night sprites, this
			// waits until any five of those six fades have ended.
			yield return new WaitUntil(() => count >= 5);

			foreach(var sprite in sunsetSprite)
			{
				SpriteFader.FadeOut(sprite, alphaAdjustSpeed, 0.0f, 0.0f, endActionAfterFade);
			}
		}
		
		// ================ Moon Image Change =============== //

		
		private void MoonRotation()
		{
			// moonCount goes 0 to 3 and back, so each night shows the next image in 0, 1, 2, 3, 2,
			// 1, 0, 1 and so on. moonImage needs at least four entries.
			moonSprite.sprite = moonImage[moonCount];
			moonReverse += 1;

			if(isTurn)
			{
				moonCount -= 1;
				if (moonCount <= 0)
				{
					isTurn = false;
				}
			}
			else
			{
				moonCount += 1;
				if(moonCount >= 3)
				{
					isTurn = true;
				}
			}

			// 초승달과 상현달 이미지를 뒤집어준다
			if(moonReverse == 7)
			{
				// Every seventh call negates the whole scale, z included, which mirrors the moon.
				// The count then starts again at 0.
				moon.localScale = moon.localScale * -1f;
				moonReverse = 0;
			}
		}
	}
}
