/*
 * Slides a group of child Cloud objects sideways into view and starts them, then fades them out
 * and stops them when asked. Play waits one second and runs LerpX from startX to centerX. Every
 * cloud is started only when that slide ends. Stop fades each cloud's sprite over disappearTime,
 * stops the clouds and moves the body back to startX. If Stop arrives during the slide, LerpX sees
 * it, drops the slide and runs the same stop sequence.
 */
namespace CurlysWeather
{
	using System.Collections;

	using UnityEngine;

	[RequireComponent(typeof(Rigidbody2D))]
	public class CloudEffect : Effect
	{
		[SerializeField]
		private float disappearTime = 0.5f;

		[SerializeField]
		private float startX;

		[SerializeField]
		private float centerX;

		[SerializeField]
		private float xMoveSpeed = 1.0f;

		private Cloud[] clouds;
		private Rigidbody2D rigidbody2D;
		/// <summary>
		/// Slide progress, from 0 to 1. It is set back to 0 after a finished slide, after an
		/// aborted slide and in every Initialize, so the next Play starts from the beginning.
		/// </summary>
		private float currentTime;

		public override void Play()
		{
			if(IsPlaying)
			{
				return;
			}

			IsPlaying = true;

			StartCoroutine(PlayClouds());
		}	

		public override void Stop()
		{
			if(!IsPlaying)
			{
				return;
			}

			IsPlaying = false;

			StartCoroutine(StopClouds());
		}

		public override string ToString()
		{
			return "CloudEffect";		
		}

		protected override void Awake()
		{
			base.Awake();
			clouds = GetComponentsInChildren<Cloud>();
			rigidbody2D = GetComponent<Rigidbody2D>();
			Initialize();
		}

		private void Initialize()
		{
			currentTime = 0;
			MoveHelper.ChangeXLocalPosition(rigidbody2D, startX);
		}

		private IEnumerator PlayClouds()
		{
			yield return new WaitForSeconds(1.0f);
			
			yield return LerpX(startX, centerX, PlayOrStopClouds, true);
		}

		private IEnumerator StopClouds()
		{
			foreach(var cloud in clouds)
			{
				var spriteRenderer = cloud.GetComponent<SpriteRenderer>();
				if(spriteRenderer)
				{
					SpriteFader.FadeOut(spriteRenderer, disappearTime);
				}
			}

			yield return new WaitForSeconds(disappearTime);
			
			PlayOrStopClouds(false);

			Initialize();
		}

		private void PlayOrStopClouds(bool playOrStop)
		{
			foreach(var cloud in clouds)
			{
				if(playOrStop)
				{
					cloud.Play();
				}
				else
				{
					cloud.Stop();
				}
			}
		}

		private IEnumerator LerpX(float startX, float endX, System.Action<bool> action, bool playOrStop)
		{
			while(currentTime < 1.0f)
			{
				if(playOrStop != IsPlaying)
				{
					currentTime = 0;
					yield return StopClouds();
					yield break;
				}

				float currentX = Mathf.Lerp(startX, endX, currentTime);
				// Progress grows by xMoveSpeed per second, so the slide takes about one second at
				// the default 1.0 and about half a second at 2.0.
				currentTime += Time.deltaTime * xMoveSpeed;
				MoveHelper.ChangeXLocalPosition(rigidbody2D, currentX);

				yield return null;
			}

			action(playOrStop);
			currentTime = 0;
		}
	}

}
