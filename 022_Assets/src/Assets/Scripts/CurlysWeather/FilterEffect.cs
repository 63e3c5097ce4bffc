/*
 * Shows one full-screen tint per weather type and swaps it when WeatherCenter.OnWeatherChanged
 * fires. Awake takes the tint sprites from fixed child positions, hides them and subscribes
 * FilterFadeIn. Each change fades out the tint shown before and fades in the tint chosen for the
 * new weather. The typhoon tint also shows a cloud sprite that drifts right. Play and Stop only
 * set IsPlaying and leave the tints alone.
 */
namespace CurlysWeather
{
	using System.Collections;
	using UnityEngine;

	public class FilterEffect : Effect
	{
		[SerializeField]
		[Tooltip("Alpha control speed value")]
		private float alphaAdjustSpeed;
		[SerializeField]
		[Tooltip("Alpha value of Rain Filter")]
		private float alphaRain;
		[SerializeField]
		[Tooltip("Alpha value of Snow Filter")]
		private float alphaSnow;
		[SerializeField]
		[Tooltip("Alpha value of Snow Filter")]
		private float alphaThunder;
		[SerializeField]
		[Tooltip("Alpha value of Blizzard Filter")]
		private float alphaBlizzard;
		[SerializeField]
		[Tooltip("Alpha value of Typhoon Filter")]
		private float alphaTyphoon;
		[SerializeField]
		[Tooltip("Alpha value of Typhoon Filter move with clouds")]
		private float alphaTyphoonCloud = 0.6f;

		private SpriteRenderer filterRain;
		private SpriteRenderer filterSnow;
		private SpriteRenderer filterThunder;
		private SpriteRenderer filterBlizzard;
		private SpriteRenderer filterTyphoon;
		private Transform filterTyphoonCloud;
		private Vector3 startpos;

		private SpriteRenderer currentFilter;
		private int currentweather;
		private bool isTyphoonCloudStop;

		protected override void Awake()
		{
			alphaAdjustSpeed = 0.5f;
			// Children must be in this order: rain, snow, thunder, blizzard, typhoon, then the
			// typhoon cloud. GetChild fails when there are fewer than six.
			filterRain = transform.GetChild(0).GetComponent<SpriteRenderer>();
			filterSnow = transform.GetChild(1).GetComponent<SpriteRenderer>();
			filterThunder = transform.GetChild(2).GetComponent<SpriteRenderer>();
			filterBlizzard = transform.GetChild(3).GetComponent<SpriteRenderer>();
			filterTyphoon = transform.GetChild(4).GetComponent<SpriteRenderer>();
			filterTyphoonCloud = transform.GetChild(5).GetComponent<Transform>();

			SpriteFader.SetAlphaToPropertyBlock(filterRain, 0.0f);
			SpriteFader.SetAlphaToPropertyBlock(filterSnow, 0.0f);
			SpriteFader.SetAlphaToPropertyBlock(filterThunder, 0.0f);
			SpriteFader.SetAlphaToPropertyBlock(filterBlizzard, 0.0f);
			SpriteFader.SetAlphaToPropertyBlock(filterTyphoon, 0.0f);
			SpriteFader.SetAlphaToPropertyBlock(filterTyphoonCloud.GetComponent<SpriteRenderer>(), 0.0f);

			// The cloud's starting world position. It is restored after each typhoon fade-out so
			// the next typhoon drifts from the same spot.
			startpos = filterTyphoonCloud.position;

			WeatherCenter.OnWeatherChanged += FilterFadeIn;
		}

		private void OnDestroy()
		{
			WeatherCenter.OnWeatherChanged -= FilterFadeIn;
		}

		public override void Play()
		{
			if(IsPlaying)
			{
				return;
			}

			IsPlaying = true;
		}	

		public override void Stop()
		{
			if(!IsPlaying)
			{
				return;
			}

			IsPlaying = false;
		}

		public void FilterFadeIn(int prevWeather, int weather)
		{
			// currentweather starts at 0, so the first change has nothing to fade out. Repeating
			// the current weather skips the fade-out and only fades the same tint in again.
			if(currentweather != weather && currentweather != 0)
			{
				// currentFilter가 전에 나타났던 Filter 
				SpriteFader.FadeOut(currentFilter, alphaAdjustSpeed, 0.0f, 0.0f);
				if(currentFilter == filterTyphoon)
				{
					var spriteRenderer = filterTyphoonCloud.GetComponent<SpriteRenderer>();
					if(spriteRenderer)
					{
						SpriteFader.FadeOut(spriteRenderer, alphaAdjustSpeed, 0.0f, 0.0f, ()=>
						{
							isTyphoonCloudStop = true;
							filterTyphoonCloud.position = startpos;
						});
					}
				}
			}

			// A value of -1 means the weather has no tint. In that case nothing fades in, and
			// currentweather and currentFilter keep their old values.
			float filterAlpha = -1.0f;

			if(weather == Element.Weather.Raindrop.Value)
			{
				currentweather = weather;
				currentFilter = filterRain;
				filterAlpha = alphaRain;
			}
			else if(weather == Element.Weather.Snowflake.Value)
			{
				currentweather = weather;
				currentFilter = filterSnow;
				filterAlpha = alphaSnow;
			}
			else if(weather == Element.Weather.Lightning.Value || weather == Element.Weather.Tornado.Value)
			{
				currentweather = weather;
				currentFilter = filterThunder;
				filterAlpha = alphaThunder;
			}
			else if(weather == Element.Weather.Typhoon.Value)
			{
				currentweather = weather;
				currentFilter = filterTyphoon;
				filterAlpha = alphaTyphoon;
				// The cloud is shown at once at alphaTyphoonCloud instead of fading in, and
				// MoveCloudFilter starts moving it.
				SpriteFader.SetAlphaToPropertyBlock(filterTyphoonCloud.GetComponent<SpriteRenderer>(), alphaTyphoonCloud);
				StartCoroutine(MoveCloudFilter());
			}
			else if(weather == Element.Weather.Blizzard.Value)
			{
				currentweather = weather;
				currentFilter = filterBlizzard;
				filterAlpha = alphaBlizzard;
			}

			if(filterAlpha != -1.0f)
			{
				SpriteFader.FadeIn(currentFilter, alphaAdjustSpeed, filterAlpha, 0.0f);
			}
		}

		private IEnumerator MoveCloudFilter()
		{
			isTyphoonCloudStop = false;
	
			float start_x = filterTyphoonCloud.position.x;

			// Moves 3.5 units per second along its own right axis until its world x reaches 0, or
			// until the typhoon fade-out sets isTyphoonCloudStop. Starting at x = -7, this takes
			// about two seconds.
			while(start_x < 0)
			{
				if(isTyphoonCloudStop)
				{
					yield break;
				}

				filterTyphoonCloud.Translate(Vector3.right * 3.5f * Time.deltaTime);
				start_x = filterTyphoonCloud.position.x;

				yield return null;
			}
			
			yield break;
		}
	}
}
